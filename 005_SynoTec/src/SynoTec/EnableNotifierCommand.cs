using System;
using System.Text;
using System.Windows.Forms;

namespace SynoTec
{
    /// <summary>
    /// Tells the service that this user's notifier listens on PipeName ("768;User;PipeName;") and
    /// shows the state of its reply: "FilterDisabled", "ChildProfileNotExist", or else the name of
    /// the child the account is filtered as. Returns true only in that last case.
    /// </summary>
    class EnableNotifierCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.NOTIFIER_ENABLE_CMD);
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("User"));
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("PipeName"));
            buffer.Append(";");
            return 0;
        }

        public override bool execute(NotifyIcon notifyIcon)
        {
            try
            {
                string status = Service.Instance.SendCommand(this);
                if (status == null)
                {
                    return false;
                }
                notifyIcon.Visible = true;
                bool filtered = !status.Equals("FilterDisabled") && !status.Equals("ChildProfileNotExist");
                // The dashboard entry, the first of the menu MainWindow builds, has a child to show
                // only while the account is filtered.
                if (notifyIcon.ContextMenuStrip != null && notifyIcon.ContextMenuStrip.Items.Count > 0)
                {
                    notifyIcon.ContextMenuStrip.Items[0].Visible = filtered;
                }
                if (status.Equals("FilterDisabled"))
                {
                    notifyIcon.Icon = new System.Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + "Images\\alaiadisabled.ico");
                    notifyIcon.Text = "Galbera Filter Disabled";
                    return false;
                }
                if (status.Equals("ChildProfileNotExist"))
                {
                    notifyIcon.Text = "Child Profile Not Found...Set a valid child.!";
                    return false;
                }
                // NotifyIcon.Text takes at most 63 characters.
                string text = "Galbera Filter Enabled with " + status;
                notifyIcon.Text = text.Length >= 64 ? text.Substring(0, 59) + "..." : text;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
