/*
 * Runs startup as the single tray-side instance: it handles an uninstall switch, hands off to the
 * copy installed beside the service, then starts two background tasks. One task sends the init
 * command, warns by toast when the user is not authenticated, and checks for updates. The other
 * task loops forever, pulling notifications from the service. Results from both tasks are
 * marshalled onto the UI dispatcher before reaching NotificationService. Toast clicks come back
 * through the OnActivated handler, which switches on the numeric id stored in the toast's
 * arguments.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Reflection;
using System.Security.Principal;
using Valtedor.Utils;
using System.Diagnostics;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Win32;
using BelroDor.Models;
using BelroDor.Service;
using Notification = BelroDor.Models.Notification;
using BelroDor;

namespace SynoTec
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Cancelled in OnExit; NotificationReceiver checks it only between blocking
        /// GetNotificationCommand calls, so a pending wait is not interrupted by it.
        /// </summary>
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        protected override void OnStartup(StartupEventArgs e)
        {
            Logger.LogInfo("App Startup");
            Logger.LogInfo("CommandLine:" + String.Join(" ", Environment.GetCommandLineArgs()));
            // Only a first argument of exactly "-u" counts; any other arguments are ignored.
            if(e.Args.Length >= 1 && e.Args[0] == "-u")
            {
                Logger.LogInfo("App Uninstall. Deregistering ToastNotifications.");
                ToastNotificationManagerCompat.Uninstall();
                // Shutdown only queues the exit; the return keeps the startup steps below from
                // running after an uninstall.
                Shutdown(0);
                return;
            }

            // A null path means the service is not installed, so this copy keeps running without
            // handing off.
            string serviceExePath = Valtedor.Utils.WindowsServiceUtils.GetServiceExePath("valtedor_service");
            string appPath = Assembly.GetEntryAssembly().Location;
            // Compares the grandparent folders of the service exe and of this exe; when they
            // differ, the copy under the service's install tree is started instead and this
            // process ends. Without the service installed this copy goes on.
            if (serviceExePath != null && Directory.GetParent(serviceExePath).Parent.FullName != Directory.GetParent(appPath).Parent.FullName)
            {
                Logger.LogInfo("Falcon service running");
                Process.Start(Path.Combine(Directory.GetParent(serviceExePath).Parent.FullName, "User Interface Files\\SynoTec.exe"));
                Environment.Exit(0);
            }

            base.OnStartup(e);
            // The handler is hooked only after the relaunch check, so a copy that exits never
            // handles clicks.
            ToastNotificationManagerCompat.OnActivated += ToastNotificationManagerCompat_OnActivated;
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            Logger.LogInfo(String.Format("IsAdmin:{0}", principal.IsInRole(WindowsBuiltInRole.Administrator)));

            // Both tasks run on the thread pool, so the init and update checks may overlap with
            // the receive loop in any order.
            Task.Run(InitNotificationStatus);

            Task.Run(() => NotificationReceiver(cancellationTokenSource.Token));
        }

        private void ToastNotificationManagerCompat_OnActivated(ToastNotificationActivatedEventArgsCompat e)
        {
            Logger.LogInfo("Notification clicked");

            ToastArguments args = ToastArguments.Parse(e.Argument);
            foreach (var arg in args)
            {
                Logger.LogInfo("Arg: Key=" + arg.Key + ", Value=" + arg.Value);
            }
            // Any exception from reading the arguments or starting a process lands in the catch
            // below and is only logged.
            try
            {
                Logger.LogInfo("NotificationID:" + args.Get(NotificationConstants.TOAST_ARG_NOTIFICATION_ID));
                String exeToLaunch = AppDomain.CurrentDomain.BaseDirectory + "TelroTor.exe";
                switch (args.GetInt(NotificationConstants.TOAST_ARG_NOTIFICATION_ID))
                {
                    case NotificationConstants.NOTIFICATION_ID_LAUNCH_CLIENT:
                        Logger.LogInfo("Launching client.");
                        // The runas verb asks for elevation; if the user declines the prompt,
                        // Process.Start throws and the catch logs it.
                        Process.Start(new ProcessStartInfo(exeToLaunch) { UseShellExecute = true, Verb = "runas" });
                        break;

                    case NotificationConstants.NOTIFICATION_ID_APP_UPDATE:
                        Logger.LogInfo("Launching client for app update.");
                        // Same elevated launch, with "CheckUpdates" passed to the client as its
                        // argument.
                        Process.Start(new ProcessStartInfo(exeToLaunch) { UseShellExecute = true, Verb = "runas", Arguments = "CheckUpdates" });
                        break;

                    case NotificationConstants.NOTIFICATION_ID_FREE_TIME_LIMIT_WARNING:
                        // A click on the toast body carries no action argument and does nothing;
                        // only the grace-time button sends a request.
                        if (args.Contains(NotificationConstants.TOAST_ARG_NOTIFICATION_ACTION) &&
                            args[NotificationConstants.TOAST_ARG_NOTIFICATION_ACTION] == NotificationConstants.NOTIFICATION_ACTION_REQUEST_GRACE_TIME)
                        {
                            Logger.LogInfo("RequestGraceTime Action clicked.");

                            // Frames the request as a decimal character count, then CRLF, then the
                            // data; the 27-character data gives
                            // "27\r\n1024;grace_time,900;notes,;".
                            StringBuilder requestBuilder = new StringBuilder();
                            string data = "1024;grace_time,900;notes,;";
                            requestBuilder.Append(data.Length.ToString());
                            requestBuilder.Append("\r\n");
                            requestBuilder.Append(data);

                            Service.Instance.SendCommand(requestBuilder.ToString());
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.Message, ex);
            }
        }

        /// <summary>
        /// Each pass blocks in GetNotificationCommand; Dispatcher.Invoke waits for the handler to
        /// finish, so the next wait starts only after that.
        /// </summary>
        private void NotificationReceiver(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                Logger.LogInfo("Waiting for notification data");
                Notification notificationCommand = Service.Instance.GetNotificationCommand();
                Application.Current.Dispatcher.Invoke(() => { NotificationService.Instance.OnNotification(notificationCommand); });
            }
        }

        /// <summary>
        /// Raises the sign-in toast, whose id 100 makes a click launch the client elevated; tagging
        /// it "100" lets a later toast with the same tag replace it.
        /// </summary>
        private void SendToast()
        {
            Logger.LogInfo("Sending Toast notification");
            new ToastContentBuilder()
                .AddArgument(NotificationConstants.TOAST_ARG_NOTIFICATION_ID, NotificationConstants.NOTIFICATION_ID_LAUNCH_CLIENT)
                .AddText(NotificationConstants.NOTIFICATION_TITLE_FILTER_DISABLED)
                .AddText(NotificationConstants.NOTIFICATION_INFO_FILTER_DISABLED)
                .Show(
                    toast =>
                    {
                        toast.Tag = NotificationConstants.NOTIFICATION_ID_LAUNCH_CLIENT.ToString();
                    }
                );
        }

        private void InitNotificationStatus()
        {
            var initNotification = Service.Instance.SendInitCommand();
            var settingsNotification = initNotification?.SettingsNotification;
            // The init result goes to NotificationService even when it is null.
            Application.Current.Dispatcher.Invoke(() => { NotificationService.Instance.OnNotification(initNotification); });

            // The toast appears only when settings arrived and say the user is not authenticated;
            // a null reply shows nothing.
            if (null != settingsNotification)
            {
                if (!settingsNotification.Authenticated)
                {
                    Logger.LogInfo("User not logged in.");
                    SendToast();
                }
            }

            var response = Service.Instance.CheckForUpdates();
            if (null != response)
            {
                Version serviceVersion = Version.Parse(response.UpdateInfo.CurrentVersion);
                // An empty LatestVersion falls back to the current version, so the comparison is 0
                // and no update notice is raised.
                var newAvailable = string.IsNullOrEmpty(response.UpdateInfo.LatestVersion) ? response.UpdateInfo.CurrentVersion : response.UpdateInfo.LatestVersion;
                Version latestVersion = Version.Parse(newAvailable);

                // For example, current "1.2.0" and latest "1.3.0" compare greater than 0, so an
                // AppUpdatePushNotification is dispatched.
                if (latestVersion.CompareTo(serviceVersion) > 0)
                {
                    var message = new BelroDor.Models.Notification { PushNotification = new AppUpdatePushNotification() };

                    Application.Current.Dispatcher.Invoke(() => { NotificationService.Instance.OnNotification(message); });
                }
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The service is disposed before the token is cancelled. Environment.Exit then ends
            // the process at once, even if the receive loop is still blocked.
            NotificationService.Instance.Dispose();
            cancellationTokenSource.Cancel();
            base.OnExit(e);
            Environment.Exit(0);
        }
    }
}
