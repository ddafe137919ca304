using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace SynoTec
{
    /// <summary>
    /// A notifier command: its arguments by name, the text it sends to the service, and what it
    /// does to the tray icon.
    /// </summary>
    public abstract class Command
    {
        public Dictionary<string, string> mArgList = new Dictionary<string, string>();

        /// <summary>
        /// Setting a name again replaces its value.
        /// </summary>
        public void setArgument(string index, string data)
        {
            mArgList[index] = data;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the argument was never set.
        /// </summary>
        public string getArgumentForIndex(string index)
        {
            return mArgList[index];
        }

        public abstract int getCommandBuffer(ref StringBuilder buffer);
        public abstract bool execute(NotifyIcon notifyIcon);
    }
}
