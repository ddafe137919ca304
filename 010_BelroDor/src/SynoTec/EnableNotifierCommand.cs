/*
 * Asks the background service over a named pipe to enable the notifier for a user and a reply
 * pipe, then sets the tray icon from the reply. getCommandBuffer frames the request as a decimal
 * length, a CRLF and then "code;User;PipeName;". execute sends that frame through
 * Service.Instance.SendCommand, which returns the reply text or null. "FilterDisabled" and
 * "ChildProfileNotExist" get a reduced menu and false; any other reply is taken as the child's
 * name, with the active icon, the full menu and true. Parent mode here only decides which toggle
 * entry the menu offers, and the old menu is replaced without being disposed.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using BelroDor.Models;

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Valtedor.Utils;
namespace SynoTec
{
    class EnableNotifierCommand : Command
    {
        /// <summary>
        /// Version digits packed into one integer, e.g. 3.1.7 gives 317.
        /// </summary>
        private int cVersion;
        private string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

        public EnableNotifierCommand()
        {
            cVersion = int.Parse(this.currentVersion.Replace(".", ""));
        }

        /// <summary>
        /// Text before the first pos, or "" when pos is absent or sits at index 0.
        /// </summary>
        public string before(string input, string pos)
        {
            int characterPos = input.IndexOf(pos);
            if (characterPos == -1)
            {
                return "";
            }
            return input.Substring(0, characterPos);

        }

        /// <summary>
        /// Text after the first pos, or "" when pos is absent.
        /// </summary>
        public string after(string input, string pos)
        {
            int characterPos = input.IndexOf(pos);
            if (characterPos == -1)
            {
                return "";
            }
            return input.Substring(characterPos + pos.Length);

        }

        /// <summary>
        /// The header counts characters of the body, not bytes. For example, a 21-character body is
        /// sent as "21\r\n" followed by the body. SendCommand later drops everything up to the CRLF
        /// and reads the code before the first ';', so the code has to stay the first field.
        /// </summary>
        override public int getCommandBuffer(ref StringBuilder messageBuffer)
        {
            var sb = new StringBuilder();
            // Cast to int so the number is written rather than the enum member name.
            sb.Append((int)ValtedorReadCommand.NOTIFIER_ENABLE_CMD);
            sb.Append(";");
            sb.Append(getArgumentForIndex("User"));
            sb.Append(";");
            sb.Append(getArgumentForIndex("PipeName"));
            sb.Append(";");

            // Length is taken from sb before the header is added, so the header does not count
            // itself.
            messageBuffer.Append(sb.Length.ToString());
            messageBuffer.Append("\r\n");

            messageBuffer.Append(sb);
            return 0;
        }

        override public bool execute(ref NotifyIcon notifyIcon)        
           {
            try
            {
                // A null reply, from a failed write or read, a zero-size reply or a code
                // GetResponse does not read, makes data.Equals throw. The catch then returns false
                // with the icon untouched.
                string data = Service.Instance.SendCommand(this);
                if (data.Equals("FilterDisabled"))
                {
                    // Here the icon is made visible before the disabled icon is loaded.
                    notifyIcon.Visible = true;
                    notifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/disabled.ico")).Stream);
                    notifyIcon.Text = "Valtedor Filter Disabled";
                    // The previous menu is replaced without being disposed.
                    notifyIcon.ContextMenuStrip = new ContextMenuStrip();
                    notifyIcon.ContextMenuStrip.Enabled = true;
                    var menuImage = System.Drawing.Image.FromStream(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/rectangle.png")).Stream);
                    notifyIcon.ContextMenuStrip.Items.Add("View my account", menuImage, viewMyAccount);
                    notifyIcon.ContextMenuStrip.Items.Add("Check for update", menuImage, checkUpdate);
                    notifyIcon.ContextMenuStrip.Items.Add("About Valtedor", null, about_click);
                    notifyIcon.ContextMenuStrip.Items.Add("Get Help", null, onlineHelp);
                    return false;
                }
                else if (data.Equals("ChildProfileNotExist"))
                {
                    // Same reduced menu as the disabled case; only the tooltip differs.
                    notifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/disabled.ico")).Stream);
                    notifyIcon.Visible = true;
                    notifyIcon.Text = "Child Profile Not Found...Set a valid child.!";

                    notifyIcon.ContextMenuStrip = new ContextMenuStrip();
                    notifyIcon.ContextMenuStrip.Enabled = true;
                    var menuImage = System.Drawing.Image.FromStream(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/rectangle.png")).Stream);
                    notifyIcon.ContextMenuStrip.Items.Add("View my account", menuImage, viewMyAccount);
                    notifyIcon.ContextMenuStrip.Items.Add("Check for update", menuImage, checkUpdate);
                    notifyIcon.ContextMenuStrip.Items.Add("About Valtedor", null, about_click);
                    notifyIcon.ContextMenuStrip.Items.Add("Get Help", null, onlineHelp);
                    return false;
                }
                // The icon is cleared, then the active icon is loaded; unlike
                // ChangeNotificationIconCommand, parent mode does not change the icon here.
                notifyIcon.Icon = null;
                notifyIcon.Visible = true;
                // The reply text is saved as the child's name before data becomes the tooltip.
                string childName = data;
                notifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/active.ico")).Stream);
                data = "Valtedor Filter Enabled with " + data;
                // "Valtedor Filter Enabled with " is 29 characters, so names of 35 characters or
                // more are cut. A 40-character name gives 69 characters, shown as the first 59
                // plus "...".
                if (data.Length >= 64)
                    data = data.Substring(0, 59) + "...";
                notifyIcon.Text = data;
                notifyIcon.ContextMenuStrip = new ContextMenuStrip();
                notifyIcon.ContextMenuStrip.Enabled = true;
                var mi = System.Drawing.Image.FromStream(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/rectangle.png")).Stream);
                // The dashboard entry is built from the reply text itself.
                string menuText = "Open " + childName + "'s Dashboard";
                notifyIcon.ContextMenuStrip.Items.Add(menuText, mi, viewDashboard);
                // Parent mode is read after the reply arrives and only picks which toggle entry is
                // shown.
                if (BelroDor.Settings.IsParentModeEnabled())
                {
                    notifyIcon.ContextMenuStrip.Items.Add("Disable Parent mode", mi, disableParentMode);
                }
                else
                {
                    notifyIcon.ContextMenuStrip.Items.Add("Enable Parent mode", mi, enableParentMode);
                }
                notifyIcon.ContextMenuStrip.Items.Add("Reassign Child user", mi, reassignChildUser);
                notifyIcon.ContextMenuStrip.Items.Add("View my account", mi, viewMyAccount);
                notifyIcon.ContextMenuStrip.Items.Add("Check for update", null, checkUpdate);
                notifyIcon.ContextMenuStrip.Items.Add("About Valtedor", null, about_click);
                notifyIcon.ContextMenuStrip.Items.Add("Get Help", null, onlineHelp);

                return true;
            }
            catch (Exception ex) { }
            return false;
        }

        /// <summary>
        /// Starts ValtedorDashboard.exe without elevation, passing "DashboardURL:" followed by the
        /// current user's dashboard URL.
        /// </summary>
        private void viewDashboard(object sender, EventArgs e)
        {
            try
            {
                string fileName = AppDomain.CurrentDomain.BaseDirectory + @"ValtedorDashboard.exe";
                string arguments = @"DashboardURL:" + BelroDor.Settings.GetDashboardUrlForCurrentUser();
                System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo(fileName);
                proc.UseShellExecute = true;

                proc.Arguments = arguments;
                System.Diagnostics.Process.Start(proc);

            }
            catch(Exception ex)
            {

            }
            
        }

        /// <summary>
        /// The "runas" verb requires UseShellExecute; if the elevation prompt is declined,
        /// Process.Start throws and the catch ignores it.
        /// </summary>
        private void viewMyAccount(object sender, EventArgs e)
        {
            try
            {
                string fileName = AppDomain.CurrentDomain.BaseDirectory + @"TelroTor.exe";
                string arguments = "ViewMyAccount";
                System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo(fileName);
                proc.UseShellExecute = true;
                proc.Verb = "runas";
                proc.Arguments = arguments;
                System.Diagnostics.Process.Start(proc);
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Elevated launch with "DisableParentMode"; the menu only changes on the next execute.
        /// </summary>
        private void disableParentMode(object sender, EventArgs e)
        {
            try
            {
                string fileName = AppDomain.CurrentDomain.BaseDirectory + @"TelroTor.exe";
                string arguments = "DisableParentMode";
                System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo(fileName);
                proc.UseShellExecute = true;
                proc.Verb = "runas";
                proc.Arguments = arguments;
                System.Diagnostics.Process.Start(proc);

            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Elevated launch with "EnableParentMode".
        /// </summary>
        private void enableParentMode(object sender, EventArgs e)
        {
            try
            {
                string fileName = AppDomain.CurrentDomain.BaseDirectory + @"TelroTor.exe";
                string arguments = "EnableParentMode";
                System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo(fileName);
                proc.UseShellExecute = true;
                proc.Verb = "runas";
                proc.Arguments = arguments;
                System.Diagnostics.Process.Start(proc);

            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Elevated launch with "ReassignChildUser".
        /// </summary>
        private void reassignChildUser(object sender, EventArgs e)
        {
            try
            {
                string fileName = AppDomain.CurrentDomain.BaseDirectory + @"TelroTor.exe";
                string arguments = "ReassignChildUser";
                System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo(fileName);
                proc.UseShellExecute = true;
                proc.Verb = "runas";
                proc.Arguments = arguments;
                System.Diagnostics.Process.Start(proc);

            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Starts the same executable elevated with no arguments.
        /// </summary>
        private void nIcon_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                string fileName = AppDomain.CurrentDomain.BaseDirectory + @"TelroTor.exe";
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fileName) { UseShellExecute = true, Verb = "runas" });
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Elevated launch with "CheckUpdates"; the result is not awaited.
        /// </summary>
        private void checkUpdate(object sender, EventArgs e)
        {
            try
            {
                string fileName = AppDomain.CurrentDomain.BaseDirectory + @"TelroTor.exe";
                string arguments = "CheckUpdates";
                System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo(fileName);
                proc.UseShellExecute = true;
                proc.Verb = "runas";
                proc.Arguments = arguments;
                System.Diagnostics.Process.Start(proc);

            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// The shell opens the URL in the default browser.
        /// </summary>
        private void onlineHelp(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(@"https://www.filter-help.example/parental-controls/windows") { UseShellExecute = true });
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Elevated launch with "AboutValtedor".
        /// </summary>
        private void about_click(object sender, EventArgs e)
        {
            try
            {
                string fileName = AppDomain.CurrentDomain.BaseDirectory + @"TelroTor.exe";
                string arguments = "AboutValtedor";
                System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo(fileName);
                proc.UseShellExecute = true;
                proc.Verb = "runas";
                proc.Arguments = arguments;
                System.Diagnostics.Process.Start(proc);

            }
            catch (Exception ex) { }
        }
    }
}
