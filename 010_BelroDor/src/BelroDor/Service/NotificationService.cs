/*
 * Keeps one tray icon with a context menu and turns incoming Notification objects into tray
 * changes and Windows toast notifications. OnNotification first applies settings, which swap the
 * icon, the tooltip and the child-related menu items. It then shows or clears toasts by push type,
 * using toast tags to avoid duplicates. Menu clicks and left clicks all go through
 * OnContextMenuClicked, which opens a web page, a dashboard executable, or an elevated helper
 * program with a page argument. The single instance is created on first use of Instance and owns
 * the icons until Dispose.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using BelroDor.Models;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelroDor.Service
{
    class NotificationService: IDisposable
    {
        private static NotificationService _instance;
        private readonly NotifyIcon _trayIcon;
        /// <summary>
        /// Both icons are loaded once and swapped onto _trayIcon as settings change; Dispose
        /// releases them.
        /// </summary>
        private readonly Icon _filterEnabledIcon;
        private readonly Icon _filterDisabledIcon;

        /// <summary>
        /// The first read builds the service, and with it the visible tray icon; later reads return
        /// the same object.
        /// </summary>
        public static NotificationService Instance => _instance ?? (_instance = new NotificationService());

        private NotificationService()
        {
            // Icons come from resources in the assembly; the disabled one is shown until the first
            // settings notification arrives.
            _filterEnabledIcon = new Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/active.ico")).Stream);
            _filterDisabledIcon = new Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/disabled.ico")).Stream);

            _trayIcon = new NotifyIcon()
            {
                Icon = _filterDisabledIcon,
                Text = "Valtedor Filter Disabled",
                Visible = true,
                ContextMenuStrip = new ContextMenuStrip
                {
                    Enabled = true
                }
            };

            _trayIcon.MouseClick += OnTrayIconMouseClick;
            // Each item's Name is the enum member's name, which is the key
            // HandleSettingsUpdateNotification uses to find items. These four stay fixed at the
            // bottom, and child-related items are inserted above them.
            _trayIcon.ContextMenuStrip.Items.Add(new ToolStripLabel("View my account", null, false, (s, e) => OnContextMenuClicked(ContextMenuIconType.ViewAccount), ContextMenuIconType.ViewAccount.ToString()));
            _trayIcon.ContextMenuStrip.Items.Add(new ToolStripLabel("Check for update", null, false, (s, e) => OnContextMenuClicked(ContextMenuIconType.CheckUpdate), ContextMenuIconType.CheckUpdate.ToString()));
            _trayIcon.ContextMenuStrip.Items.Add(new ToolStripLabel("About Valtedor", null, false, (s, e) => OnContextMenuClicked(ContextMenuIconType.AboutValtedor), ContextMenuIconType.AboutValtedor.ToString()));
            _trayIcon.ContextMenuStrip.Items.Add(new ToolStripLabel("Get Help", null, false, (s, e) => OnContextMenuClicked(ContextMenuIconType.OnlineHelp), ContextMenuIconType.OnlineHelp.ToString()));
        }

        private void OnTrayIconMouseClick(object sender, MouseEventArgs e)
        {
            // A left click acts like choosing View my account; a right click still opens the
            // context menu.
            if (e.Button == MouseButtons.Left)
            {
                OnContextMenuClicked(ContextMenuIconType.ViewAccount);
            }
        }

        public void OnNotification(Notification notification)
        {
            // A null notification is ignored; the settings part, if any, is applied before any
            // push.
            if (notification == null)
                return;

            if (notification.SettingsNotification != null)
                HandleSettingsUpdateNotification(notification.SettingsNotification);

            if (notification.PushNotification is AppUpdatePushNotification)
            {
                // GetHistory lists this app's toasts still in Action Center, so a new update toast
                // appears only after the earlier one tagged "101" is gone.
                var appUpdateNotificationAlreadyPresent = ToastNotificationManagerCompat.History.GetHistory().Any(toastNotification => toastNotification.Tag == 101.ToString());
                if (appUpdateNotificationAlreadyPresent)
                    Valtedor.Utils.Logger.LogInfo("Update notification already present.");
                else
                {
                    Valtedor.Utils.Logger.LogInfo("Sending update toast notification.");
                    var builder = new ToastContentBuilder()
                        .AddArgument("NotificationId", 101)
                        .AddText("Valtedor Update Available")
                        .AddText("Click here to download and install the Update.!");
                    builder.Show(toast => toast.Tag = 101.ToString());
                }
            }

            if (notification.PushNotification is FreeTimeLimitPushNotification)
            {
                // Each child gets its own tag: ChildUuid "abc" gives "102_abc". Two children can
                // each have a warning, while a repeat for the same child is skipped.
                var notificationTag = $"{102}_{(notification.PushNotification as FreeTimeLimitPushNotification).ChildUuid}";
                var appFreetimeWarningNotification = ToastNotificationManagerCompat.History.GetHistory().Any(toastNotification => toastNotification.Tag == notificationTag);
                if (appFreetimeWarningNotification)
                    Valtedor.Utils.Logger.LogInfo("Freetime warning already present.");
                else
                {
                    Valtedor.Utils.Logger.LogInfo("Sending Freetime warning toast notification.");
                    // The button sends request_grace_time plus the child's UUID back as toast
                    // activation arguments, for whatever handles activation.
                    var builder = new ToastContentBuilder()
                        .AddArgument("NotificationId", 102)
                        .AddText("Screen Time Alert")
                        .AddText("You are running out of Screen Time - less than 5 mins left.")
                        .AddButton(new ToastButton()
                            .SetContent("Request 15 minutes")
                            .AddArgument("NotificationAction", "request_grace_time")
                            .AddArgument("NotificationArgChildUuid", (notification.PushNotification as FreeTimeLimitPushNotification).ChildUuid));
                    builder.Show(toast =>
                    {
                        toast.Tag = notificationTag;
                        // The shared group lets a ClearFreeTimeToastsPushNotification remove every
                        // child's warning in one call.
                        toast.Group = "GroupFreeTimeWarningToasts";
                    });
                }
            }

            if (notification.PushNotification is ClearFreeTimeToastsPushNotification)
            {
                Valtedor.Utils.Logger.LogInfo("ClearFreeTimeToastsPushNotification received");
                ToastNotificationManagerCompat.History.RemoveGroup("GroupFreeTimeWarningToasts");
            }
        }
        private void HandleSettingsUpdateNotification(SettingsNotification settings)
        {
            // The icon shows as enabled only when parent mode is off and a child UUID is set; if
            // ParentModeEnabled is true or ChildUuid is empty, the disabled icon is shown.
            if (settings.ParentModeEnabled || string.IsNullOrEmpty(settings.ChildUuid))
            {
                _trayIcon.Icon = _filterDisabledIcon;
                _trayIcon.Text = "Valtedor Filter Disabled";
            }
            else
            {
                _trayIcon.Icon = _filterEnabledIcon;
                _trayIcon.Text = $"Valtedor Filter Enabled with {settings.ChildName}";
            }

            // The four child-related items are first removed by key, which does nothing for absent
            // ones, so repeated settings notifications don't stack duplicates.
            _trayIcon.ContextMenuStrip.Items.RemoveByKey(ContextMenuIconType.OpenDashboard.ToString());
            _trayIcon.ContextMenuStrip.Items.RemoveByKey(ContextMenuIconType.ReassignChild.ToString());
            _trayIcon.ContextMenuStrip.Items.RemoveByKey(ContextMenuIconType.DisableParentMode.ToString());
            _trayIcon.ContextMenuStrip.Items.RemoveByKey(ContextMenuIconType.EnableParentMode.ToString());

            if (!string.IsNullOrEmpty(settings.ChildUuid))
            {
                // Each Insert goes to the top, so items are inserted in reverse. With parent mode
                // off, the menu reads Enable Parent mode, Open <name>'s Dashboard, Reassign Child
                // user, then the fixed items. With it on, it reads Disable Parent mode, then
                // Reassign Child user. Without a child UUID, none of these appear.
                _trayIcon.ContextMenuStrip.Items.Insert(0, new ToolStripLabel("Reassign Child user", null, false, (s, e) => OnContextMenuClicked(ContextMenuIconType.ReassignChild), ContextMenuIconType.ReassignChild.ToString()));
                if (settings.ParentModeEnabled)
                    _trayIcon.ContextMenuStrip.Items.Insert(0, new ToolStripLabel("Disable Parent mode", null, false, (s, e) => OnContextMenuClicked(ContextMenuIconType.DisableParentMode), ContextMenuIconType.DisableParentMode.ToString()));
                else
                {
                    _trayIcon.ContextMenuStrip.Items.Insert(0, new ToolStripLabel("Open " + settings.ChildName + "'s Dashboard", null, false, (s, e) => OnContextMenuClicked(ContextMenuIconType.OpenDashboard), ContextMenuIconType.OpenDashboard.ToString()));
                    _trayIcon.ContextMenuStrip.Items.Insert(0, new ToolStripLabel("Enable Parent mode", null, false, (s, e) => OnContextMenuClicked(ContextMenuIconType.EnableParentMode), ContextMenuIconType.EnableParentMode.ToString()));
                }
            }
        }

        private void OnContextMenuClicked(ContextMenuIconType iconType)
        {
            // Any exception from starting a process is swallowed, so a declined elevation prompt
            // or a missing executable simply does nothing.
            try
            {
                // Help opens a web page through the shell, which means the default browser.
                if (iconType == ContextMenuIconType.OnlineHelp)
                    Process.Start(new ProcessStartInfo("https://www.valtedor.example/parental-controls/windows") { UseShellExecute = true });
                else if (iconType == ContextMenuIconType.OpenDashboard)
                {
                    // The dashboard sits one level above this executable's folder: for
                    // C:\A\B\app.exe the path is C:\A\Screentime\ValtedorDashboard.exe.
                    string folderPath = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).Parent.FullName;
                    string dashboardExePath = Path.Combine(folderPath, "Screentime\\ValtedorDashboard.exe");
                    Process.Start(new ProcessStartInfo(dashboardExePath) { UseShellExecute = true });
                }
                else
                {
                    //Bring up the TelroTor.exe...
                    var selectedValtedorPage = "";
                    // Maps the menu choice to the page name passed as the helper program's only
                    // argument; an empty name starts the helper with no arguments.
                    switch (iconType)
                    {
                        case ContextMenuIconType.ViewAccount:
                            selectedValtedorPage = "ViewMyAccount";
                            break;
                        case ContextMenuIconType.DisableParentMode:
                            selectedValtedorPage = "DisableParentMode";
                            break;
                        case ContextMenuIconType.EnableParentMode:
                            selectedValtedorPage = "EnableParentMode";
                            break;
                        case ContextMenuIconType.ReassignChild:
                            selectedValtedorPage = "ReassignChildUser";
                            break;
                        case ContextMenuIconType.CheckUpdate:
                            selectedValtedorPage = "CheckUpdates";
                            break;
                        case ContextMenuIconType.AboutValtedor:
                            selectedValtedorPage = "AboutValtedor";
                            break;
                        default:
                            selectedValtedorPage = "";
                            break;
                    }

                    // The helper sits in this application's base folder and is started through the
                    // shell with the runas verb, which asks for administrator rights.
                    var process = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "TelroTor.exe")
                    {
                        UseShellExecute = true,
                        Verb = "runas",
                    };

                    if (!string.IsNullOrEmpty(selectedValtedorPage))
                        process.Arguments = selectedValtedorPage;

                    Process.Start(process);
                }

            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            // Disposing the NotifyIcon removes it from the tray; the two icons are released after
            // it.
            _trayIcon.Dispose();
            _filterEnabledIcon.Dispose();
            _filterDisabledIcon.Dispose();
        }

        /// <summary>
        /// Member names double as menu item keys through ToString, both when items are added and
        /// when they are removed by key, so renaming a member changes both together.
        /// </summary>
        enum ContextMenuIconType
        {
            ViewAccount,
            CheckUpdate,
            AboutValtedor,
            OnlineHelp,
            ReassignChild,
            EnableParentMode,
            DisableParentMode,
            OpenDashboard
        }
    }
}
