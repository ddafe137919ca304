/*
 * Shows one notification built from a command's Title and Notification arguments. It first tries a
 * Windows toast through NotificationManager and, when that reports failure, falls back to a
 * balloon on the shared tray icon. execute picks the kind from the title and records it in
 * lastMessage. Every click handler checks that kind and clears it, so after one handled click
 * further clicks do nothing until execute or toastClicked sets it again. Balloon fallbacks attach
 * a click handler for the kind plus a close handler that detaches all of them. Clicks start
 * executables from the base directory with arguments taken from the command or the registry.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;

namespace SynoTec
{
    /// <summary>
    /// Relies on the Command base for getArgumentForIndex and mArgList, and the whole argument list
    /// travels with each toast in args.
    /// </summary>
    class ShowNotificationCommand : Command
    {
        /// <summary>
        /// Set on each call to execute, and read by the close lambda only when it runs.
        /// </summary>
        NotifyIcon nIcon = null;
        /// <summary>
        /// 0 means none, 1 update, 2 task or any other title, 3 question; each click handler
        /// accepts only its own value.
        /// </summary>
        private int lastMessage;

        /// <summary>
        /// Contributes nothing: buffer is left as it is and 0 is returned.
        /// </summary>
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            return 0;
        }

        /// <summary>
        /// Returns true on every path, including after a balloon fallback or a swallowed exception.
        /// </summary>
        public override bool execute(NotifyIcon notifyIcon)
        {
            nIcon = notifyIcon;

            try{
                // Reset before the title is matched, and each branch then sets its own kind.
                lastMessage = 0;

                // An exact, case-sensitive match on the title. If the lookup gives null, Equals
                // throws and the outer catch takes it.
                if (getArgumentForIndex("Title").Equals("Galbera Update Available"))
                {
                    lastMessage = 1;
                    var notification = new BelroDor.Win10.Notification
                    {
                        Title = getArgumentForIndex("Title"),
                        Description = "Click here to Install the Update.!",
                        type = BelroDor.Win10.NotificationType.AppUpdate,
                        args = mArgList
                    };

                    try
                    {
                        // A true result returns at once, so no balloon handlers are attached when
                        // a toast is shown.
                        if (BelroDor.Win10.NotificationManager.Instance.showNotification(notification))
                        {
                            return true;
                        }
                        else
                        {
                            nIcon.Visible = true;
                            nIcon.ShowBalloonTip(10000, getArgumentForIndex("Title"), "Click here to Install the Update.!", ToolTipIcon.Info);
                            // When the balloon closes, the click handlers come off, so a balloon
                            // that closes unclicked leaves none behind for later balloons on the
                            // shared icon.
                            nIcon.BalloonTipClosed += new EventHandler((sender, e) => notifyIcon_BalloonTipClosed(sender, e, nIcon));
                            nIcon.BalloonTipClicked += new EventHandler(notifyIcon_Update_BalloonTipClicked);
                        }
                    } catch (Exception ex) { 
                    }
                }
                else if (getArgumentForIndex("Title").Equals("NewTask") || getArgumentForIndex("Title").Equals("TaskApproved") || getArgumentForIndex("Title").Equals("TaskRejected"))
                {
                    // Task titles keep the Notification text as the description, while update and
                    // question notifications use fixed text.
                    lastMessage = 2;
                    var notification = new BelroDor.Win10.Notification
                    {
                        Title = getArgumentForIndex("Title"),
                        Description = getArgumentForIndex("Notification"),
                        type = BelroDor.Win10.NotificationType.NewTask,
                        args = mArgList
                    };

                    try
                    {
                        if (BelroDor.Win10.NotificationManager.Instance.showNotification(notification))
                        {
                            return true;
                        }
                        else
                        {
                            nIcon.Visible = true;
                            nIcon.ShowBalloonTip(10000, getArgumentForIndex("Title"), getArgumentForIndex("Notification"), ToolTipIcon.Info);
                            nIcon.BalloonTipClosed += new EventHandler((sender, e) => notifyIcon_BalloonTipClosed(sender, e, nIcon));
                            nIcon.BalloonTipClicked += new EventHandler(notifyIcon_NewTask_BalloonTipClicked);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else if (getArgumentForIndex("Title").Equals("Happiness Question Alert") )
                {
                    // The toast shows fixed text, and the question data stays in the Notification
                    // argument for the click handler.
                    lastMessage = 3;
                    var notification = new BelroDor.Win10.Notification
                    {
                        Title = getArgumentForIndex("Title"),
                        Description = "Click here to respond",
                        type = BelroDor.Win10.NotificationType.HappinessQuestion,
                        args = mArgList
                    };

                    try
                    {
                        if (BelroDor.Win10.NotificationManager.Instance.showNotification(notification))
                        {
                            return true;
                        }
                        else
                        {
                            nIcon.Visible = true;
                            nIcon.ShowBalloonTip(10000, getArgumentForIndex("Title"), "Click here to respond", ToolTipIcon.Info);
                            nIcon.BalloonTipClosed += new EventHandler((sender, e) => notifyIcon_BalloonTipClosed(sender, e, nIcon));
                            nIcon.BalloonTipClicked += new EventHandler(notifyIcon_Happiness_BalloonTipClicked);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    // Any unmatched title is treated as a task and shares the task toast type and
                    // click handler.
                    lastMessage = 2;
                    var notification = new BelroDor.Win10.Notification
                    {
                        Title = getArgumentForIndex("Title"),
                        Description = getArgumentForIndex("Notification"),
                        type = BelroDor.Win10.NotificationType.NewTask,
                        args = mArgList
                    };

                    try
                    {
                        if (BelroDor.Win10.NotificationManager.Instance.showNotification(notification))
                        {
                            return true;
                        }
                        else
                        {
                            nIcon.Visible = true;
                            nIcon.ShowBalloonTip(10000, getArgumentForIndex("Title"), getArgumentForIndex("Notification"), ToolTipIcon.Info);
                            nIcon.BalloonTipClosed += new EventHandler((sender, e) => notifyIcon_BalloonTipClosed(sender, e, nIcon));
                            nIcon.BalloonTipClicked += new EventHandler(notifyIcon_NewTask_BalloonTipClicked);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
            // Also reached after a balloon fallback or a swallowed exception.
            return true;
        }

        /// <summary>
        /// A click on the toast of this notification: does what a click on its balloon does.
        /// </summary>
        public void toastClicked(BelroDor.Win10.NotificationType type)
        {
            // Types with no case here are ignored.
            switch (type)
            {
                case BelroDor.Win10.NotificationType.AppUpdate:
                    // Setting the kind first lets the handler's guard pass even after an earlier
                    // click cleared it.
                    lastMessage = 1;
                    notifyIcon_Update_BalloonTipClicked(null, EventArgs.Empty);
                    break;
                case BelroDor.Win10.NotificationType.NewTask:
                    lastMessage = 2;
                    notifyIcon_NewTask_BalloonTipClicked(null, EventArgs.Empty);
                    break;
                case BelroDor.Win10.NotificationType.HappinessQuestion:
                    lastMessage = 3;
                    notifyIcon_Happiness_BalloonTipClicked(null, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// Removal compares target and method, so only this instance's handlers come off, and
        /// removing one that was never added does nothing.
        /// </summary>
        public void notifyIcon_BalloonTipClosed(object sender, EventArgs e, NotifyIcon nIcon)
        {
            try
            {
                nIcon.BalloonTipClicked -= new EventHandler(notifyIcon_Update_BalloonTipClicked);
                nIcon.BalloonTipClicked -= new EventHandler(notifyIcon_Happiness_BalloonTipClicked);
                nIcon.BalloonTipClicked -= new EventHandler(notifyIcon_NewTask_BalloonTipClicked);
            }
            catch (Exception ex)
            {
            }
        }

        public void notifyIcon_Update_BalloonTipClicked(object sender, EventArgs e)
        {

            // Proceeds only while an update notification is pending and clears the kind, so a
            // second click does nothing.
            if (lastMessage != 1)
                return;
            lastMessage = 0;

            try
            {
                String weldaRelPath = AppDomain.CurrentDomain.BaseDirectory + "WeldaRel.exe";
                // The Notification argument follows the Update: prefix unchanged; if the user
                // declines elevation, the exception goes into the empty catch.
                String args = "Update:" + getArgumentForIndex("Notification");
                ProcessStartInfo weldaRelInfo = new ProcessStartInfo(weldaRelPath);
                weldaRelInfo.UseShellExecute = true;
                weldaRelInfo.Verb = "runas";
                weldaRelInfo.Arguments = args;
                Process.Start(weldaRelInfo);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Uses the same SID-to-id registry lookup as the main window's dashboard item, trying the
        /// Wow6432Node path first, but launches a different executable.
        /// </summary>
        public void notifyIcon_NewTask_BalloonTipClicked(object sender, EventArgs e)
        {
            if (lastMessage != 2)
                return;
            lastMessage = 0;

            String myRunningUser = System.Security.Principal.WindowsIdentity.GetCurrent().User.ToString();
            Microsoft.Win32.RegistryKey key;
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Galbera" + "\\UserMap");
            if (key != null)
            {
                String chid = key.GetValue(myRunningUser)?.ToString();
                String childInfoKey = "Software\\Wow6432Node\\Galbera" + "\\ChildInfo\\" + chid;
                Microsoft.Win32.RegistryKey childInfo = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(childInfoKey);
                // Nothing is launched when the user has no UserMap value or the matching ChildInfo
                // key is missing.
                if (chid != null && childInfo != null)
                {
                    String dashboardURL = childInfo.GetValue("DashboardURL")?.ToString();

                    try
                    {
                        String screentimePath = AppDomain.CurrentDomain.BaseDirectory + "Screentime.exe";
                        String args = "DashboardURL:" + dashboardURL;
                        ProcessStartInfo dashboardinfo = new ProcessStartInfo(screentimePath);
                        dashboardinfo.UseShellExecute = true;
                        dashboardinfo.Arguments = args;
                        Process.Start(dashboardinfo);
                    }
                    catch (System.Exception ex)
                    {
                    }

                }
            }
            else
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Galbera" + "\\UserMap");
                if (key != null)
                {
                    String chid = key.GetValue(myRunningUser)?.ToString();
                    String childInfoKey = "Software\\Galbera" + "\\ChildInfo\\" + chid;
                    Microsoft.Win32.RegistryKey childInfo = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(childInfoKey);
                    if (chid != null && childInfo != null)
                    {
                        String dashboardURL = childInfo.GetValue("DashboardURL")?.ToString();

                        try
                        {
                            String screentimePath = AppDomain.CurrentDomain.BaseDirectory + "Screentime.exe";
                            String args = "DashboardURL:" + dashboardURL;
                            ProcessStartInfo dashboardinfo = new ProcessStartInfo(screentimePath);
                            dashboardinfo.UseShellExecute = true;
                            dashboardinfo.Arguments = args;
                            Process.Start(dashboardinfo);
                        }
                        catch (System.Exception ex)
                        {
                        }

                    }
                }
            }
        }

        public void notifyIcon_Happiness_BalloonTipClicked(object sender, EventArgs e)
        {
            if (lastMessage != 3)
                return;
            lastMessage = 0;

            try
            {
                // The Notification argument becomes the whole command line of the question
                // executable, unaltered.
                String questionArgs = getArgumentForIndex("Notification");
                String happinessexepath = AppDomain.CurrentDomain.BaseDirectory + "HappinessQuestion.exe";
                ProcessStartInfo happinessinfo = new ProcessStartInfo(happinessexepath);
                happinessinfo.UseShellExecute = true;
                happinessinfo.Arguments = questionArgs;
                Process.Start(happinessinfo);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Has the same guard and elevated update launch as notifyIcon_Update_BalloonTipClicked and
        /// shares its lastMessage, so whichever of these handlers runs first consumes the pending
        /// update.
        /// </summary>
        public void notifyIcon_Update_MouseClicked(object sender, EventArgs e)
        {
            if (lastMessage != 1)
                return;
            lastMessage = 0;
            try
            {
                String weldaRelPath = AppDomain.CurrentDomain.BaseDirectory + "WeldaRel.exe";
                String args = "Update:" + getArgumentForIndex("Notification");
                ProcessStartInfo weldaRelInfo = new ProcessStartInfo(weldaRelPath);
                weldaRelInfo.UseShellExecute = true;
                weldaRelInfo.Verb = "runas";
                weldaRelInfo.Arguments = args;
                Process.Start(weldaRelInfo);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Identical in guard and launch to notifyIcon_Update_MouseClicked.
        /// </summary>
        public void notifyIcon_Update_Clicked(object sender, EventArgs e)
        {
            if (lastMessage != 1)
                return;
            lastMessage = 0; 
            try
            {
                String weldaRelPath = AppDomain.CurrentDomain.BaseDirectory + "WeldaRel.exe";
                String args = "Update:" + getArgumentForIndex("Notification");
                ProcessStartInfo weldaRelInfo = new ProcessStartInfo(weldaRelPath);
                weldaRelInfo.UseShellExecute = true;
                weldaRelInfo.Verb = "runas";
                weldaRelInfo.Arguments = args;
                Process.Start(weldaRelInfo);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Identical in guard and launch to notifyIcon_Update_MouseClicked.
        /// </summary>
        public void notifyIcon_Update_MouseDoubleClicked(object sender, EventArgs e)
        {
            if (lastMessage != 1)
                return;
            lastMessage = 0;

            try
            {
                String weldaRelPath = AppDomain.CurrentDomain.BaseDirectory + "WeldaRel.exe";
                String args = "Update:" + getArgumentForIndex("Notification");
                ProcessStartInfo weldaRelInfo = new ProcessStartInfo(weldaRelPath);
                weldaRelInfo.UseShellExecute = true;
                weldaRelInfo.Verb = "runas";
                weldaRelInfo.Arguments = args;
                Process.Start(weldaRelInfo);
            }
            catch (System.Exception ex)
            {
            }
        }
    }
}
