using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SynoTec
{
    public abstract class Command
    {
        public Dictionary<string,string> mArgList = new Dictionary<string, string>();

        /// <summary>
        /// Adding a key that already exists throws, so the catch overwrites the value instead and
        /// the last value set for a key wins.
        /// </summary>
        public void setArgument(string index, string data)
        {
            try
            {
                mArgList.Add(index, data);
            }
            catch (Exception)
            {
                mArgList[index] = data;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException if the argument was never set.
        /// </summary>
        public string getArgumentForIndex(string index)
        {
            return mArgList[index];
        }

        public abstract int getCommandBuffer(ref StringBuilder buffer);
        public abstract bool execute( ref NotifyIcon notifyIcon);

    }

    //===================================================================================================
    class ShowNotificationCommand : Command
    {

        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            return 0;
        }


        /// <summary>The click handler of the update balloon last shown on the tray icon.</summary>
        static EventHandler shownUpdateClicked;

        // Execute 
        public override bool execute(ref NotifyIcon notifyIcon)
        {
            try
            {
                // A new balloon replaces the last one, so only its own click handler stays.
                notifyIcon.BalloonTipClicked -= shownUpdateClicked;
                shownUpdateClicked = null;
                // Only this exact title gets the fixed install text. The Notification argument is
                // not shown; it is passed to the installer when the balloon is clicked.
                if (getArgumentForIndex("Title").Equals("Valtedor Update Available"))
                {
                    notifyIcon.ShowBalloonTip(10000, getArgumentForIndex("Title"), "Click here to Install the Update.!", ToolTipIcon.Info);
                    // The handler reads Notification when the balloon is clicked, not when it is
                    // shown.
                    shownUpdateClicked = notifyIcon_Update_BalloonTipClicked;
                    notifyIcon.BalloonTipClicked += shownUpdateClicked;
                }
                else
                {
                    notifyIcon.ShowBalloonTip(10000, getArgumentForIndex("Title"), getArgumentForIndex("Notification"), ToolTipIcon.Info);
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        public void notifyIcon_Update_BalloonTipClicked(Object sender, System.EventArgs e)
        {
            try
            {
                string pathToStart = AppDomain.CurrentDomain.BaseDirectory + "TelroTor.exe";
                // The installer receives a single argument of the form Update:<notification>.
                string commandLineArgs = "Update:" + getArgumentForIndex("Notification");

                System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo(pathToStart);
                processStartInfo.UseShellExecute = true;
                // With UseShellExecute, "runas" starts the process with a UAC elevation prompt. If
                // the prompt is declined, Start throws and the catch swallows it.
                processStartInfo.Verb = "runas";

                processStartInfo.Arguments = QuoteArgument(commandLineArgs);
                System.Diagnostics.Process.Start(processStartInfo);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Quotes the value as one argument under the Windows command-line parsing rules.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // A non-empty value with no whitespace or quotes is returned unchanged. An empty value
            // becomes "".
            if (value.Length > 0 && value.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"' }) < 0)
                return value;

            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Before a quote, pending backslashes are doubled and one more escapes the quote,
                // so a\"b becomes "a\\\"b".
                if (c == '"')
                    quoted.Append('\\', backslashes * 2 + 1);
                else
                    quoted.Append('\\', backslashes);
                backslashes = 0;
                quoted.Append(c);
            }
            // Trailing backslashes are doubled so they do not escape the closing quote, so a b\
            // becomes "a b\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }
    }
}
