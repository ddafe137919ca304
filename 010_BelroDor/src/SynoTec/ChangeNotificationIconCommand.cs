/*
 * Sets a Windows Forms tray icon from a status string taken from this command's "Status" argument,
 * choosing an icon, a tooltip and a freshly built context menu. The statuses "FilterDisabled" and
 * "ChildProfileNotExist" get a reduced menu and return false. Any other value is taken as the
 * child's name, and the parent-mode setting then picks the icon, the tooltip and which parent-mode
 * entry the menu offers before returning true. Most menu entries start an executable from the
 * application's base directory with the "runas" verb and one keyword argument; "Get Help" opens a
 * help page through the shell.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using BelroDor.Models;
using Valtedor.Utils;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
namespace SynoTec
{
    class ChangeNotificationIconCommand : Command
    {
        /// <summary>
        /// Version digits packed into one integer, e.g. version 2.10.4 gives "2104" and then 2104.
        /// </summary>
        private int cVersion;
        /// <summary>
        /// ToString(3) keeps major.minor.build, so the revision part never reaches cVersion.
        /// </summary>
        private string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

        public ChangeNotificationIconCommand()
        {
            cVersion = int.Parse(this.currentVersion.Replace(".", ""));
        }

        /// <summary>
        /// Returns the text before the first match of pos, e.g. before("PC\\ann", "\\") gives "PC";
        /// returns "" when pos is absent, and also when the match is at index 0.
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
        /// Returns the text after the first match of pos, e.g. after("PC\\ann", "\\") gives "ann";
        /// returns "" when pos is absent, so absence and an empty tail look the same.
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
        /// Appends nothing and returns 0, so passing this command to Service.SendCommand yields an
        /// empty string, which that method rejects with null before writing to the pipe.
        /// </summary>
        override public int getCommandBuffer(ref StringBuilder buffer)
        {
            return 0;
        }

        /// <summary>
        /// Returns true only when the full child menu was built. Any exception, including a null
        /// "Status" argument failing at Equals, is swallowed and returns false, leaving the icon as
        /// far as it had been updated.
        /// </summary>
        override public bool execute(ref NotifyIcon notifyIcon)
        {
            try
            {
                string data = getArgumentForIndex("Status");
                if (data.Equals("FilterDisabled"))
                {
                    // The icon is cleared before the disabled icon is loaded from the
                    // application's pack resources.
                    notifyIcon.Icon = null;
                    notifyIcon.Visible = true;
                    notifyIcon.Text = "Valtedor Filter Disabled";
                    notifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/disabled.ico")).Stream);

                    // The previous menu is disposed before it is replaced; the null-conditional
                    // covers the first call, when no menu exists yet.
                    notifyIcon.ContextMenuStrip?.Dispose();
                    notifyIcon.ContextMenuStrip = new ContextMenuStrip();
                    notifyIcon.ContextMenuStrip.Enabled = true;
                    var menuImage = System.Drawing.Image.FromStream(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/rectangle.png")).Stream);
                    // Each Add(text, image, handler) wires the click straight to one of the
                    // launcher methods below.
                    notifyIcon.ContextMenuStrip.Items.Add("View my account", menuImage, viewMyAccount);
                    notifyIcon.ContextMenuStrip.Items.Add("Check for update", menuImage, checkUpdate);
                    notifyIcon.ContextMenuStrip.Items.Add("About Valtedor", null, about_click);
                    notifyIcon.ContextMenuStrip.Items.Add("Get Help", null, onlineHelp);
                    // False tells the caller the filter is not running for a child.
                    return false;
                }
                else if (data.Equals("ChildProfileNotExist"))
                {
                    // Same reduced menu as the disabled case; only the tooltip differs.
                    notifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/disabled.ico")).Stream);
                    notifyIcon.Visible = true;
                    notifyIcon.Text = "Child Profile Not Found...Set a valid child.!";

                    notifyIcon.ContextMenuStrip?.Dispose();
                    notifyIcon.ContextMenuStrip = new ContextMenuStrip();
                    notifyIcon.ContextMenuStrip.Enabled = true;
                    var menuImage = System.Drawing.Image.FromStream(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/rectangle.png")).Stream);
                    notifyIcon.ContextMenuStrip.Items.Add("View my account", menuImage, viewMyAccount);
                    notifyIcon.ContextMenuStrip.Items.Add("Check for update", menuImage, checkUpdate);
                    notifyIcon.ContextMenuStrip.Items.Add("About Valtedor", null, about_click);
                    notifyIcon.ContextMenuStrip.Items.Add("Get Help", null, onlineHelp);
                    return false;
                }

                // Read once and reused for the icon, the tooltip and the choice of parent-mode
                // entry, so all three agree.
                bool bParentModeEnabled = BelroDor.Settings.IsParentModeEnabled();

                string iconFile = "active.ico";

                if (bParentModeEnabled)
                    iconFile = "disabled.ico";

                notifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/" + iconFile)).Stream);
                notifyIcon.Visible = true;
                // The child's name is saved because data is overwritten with the tooltip text just
                // below.
                string childName = data;
                if (bParentModeEnabled)
                    data = "Valtedor Filter Disabled";
                else
                    data = "Valtedor Filter Enabled with " + data;
                // Tooltips of 64 or more characters are cut to 59 characters plus "...", 62 in
                // all, because the NotifyIcon.Text setter throws on text that is too long. With
                // the 29-character prefix, a 40-character name gives 69 characters, shown as 62.
                if (data.Length >= 64)
                    data = data.Substring(0, 59) + "...";
                notifyIcon.Text = data;
                notifyIcon.ContextMenuStrip?.Dispose();
                notifyIcon.ContextMenuStrip = new ContextMenuStrip();
                notifyIcon.ContextMenuStrip.Enabled = true;
                var mi = System.Drawing.Image.FromStream(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/rectangle.png")).Stream);
                // Built from the saved name, so the dashboard entry names the child even in parent
                // mode.
                string menuText = "Open " + childName + "'s Dashboard";
                notifyIcon.ContextMenuStrip.Items.Add(menuText, mi, viewDashboard);
                // The menu offers the opposite of the current state: disable when parent mode is
                // on, enable when it is off.
                if (bParentModeEnabled)
                    notifyIcon.ContextMenuStrip.Items.Add("Disable Parent mode", mi, disableParentMode);
                else
                    notifyIcon.ContextMenuStrip.Items.Add("Enable Parent mode", mi, enableParentMode);
                notifyIcon.ContextMenuStrip.Items.Add("Reassign Child user", mi, reassignChildUser);
                notifyIcon.ContextMenuStrip.Items.Add("View my account", mi, viewMyAccount);
                // Unlike in the reduced menus, "Check for update" has no image here.
                notifyIcon.ContextMenuStrip.Items.Add("Check for update", null, checkUpdate);
                notifyIcon.ContextMenuStrip.Items.Add("About Valtedor", null, about_click);
                notifyIcon.ContextMenuStrip.Items.Add("Get Help", null, onlineHelp);

                return true;
            }
            catch (Exception ex) { }
            return false;
        }

        /// <summary>
        /// Starts ValtedorDashboard.exe without elevation, passing the current user's dashboard URL
        /// after the prefix "DashboardURL:" as its argument.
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
            catch (Exception ex) { }
        }

        /// <summary>
        /// UseShellExecute must be true for the "runas" verb to take effect. "runas" asks Windows
        /// for elevation, and if the user declines, Process.Start throws and the catch ignores it.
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
        /// Same elevated launch with the keyword "DisableParentMode"; the mode change itself
        /// happens in that other process, and this menu is only rebuilt when execute runs again.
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
        /// Elevated launch with "EnableParentMode"; the opposite entry of disableParentMode.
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
        /// Starts the same executable elevated but with no arguments.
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
        /// Elevated launch with "CheckUpdates"; nothing here waits for or reads the result.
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
        /// UseShellExecute lets the shell open the URL in the default browser, since a web address
        /// is not an executable.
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
