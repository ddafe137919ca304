using System;
using Microsoft.Toolkit.Uwp.Notifications;

namespace BelroDor.Win10
{
    /// <summary>
    /// Shows notifications as Windows toasts. Where a toast cannot be shown (no toast support,
    /// notifications turned off), showNotification gives false and the caller shows a balloon.
    /// </summary>
    public class NotificationManager
    {
        private static NotificationManager instance = null;
        private string applicationId;

        public static NotificationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NotificationManager();
                }
                return instance;
            }
        }

        public void registerForNotifications(string appId)
        {
            applicationId = appId;
            ToastNotificationManagerCompat.OnActivated += onActivated;
        }

        /// <summary>
        /// A click on a toast does what a click on the balloon of the same notification does. A
        /// process that Windows started only for the click (-ToastActivated) ends once it has acted.
        /// </summary>
        private void onActivated(ToastNotificationActivatedEventArgsCompat e)
        {
            ToastArguments args = ToastArguments.Parse(e.Argument);
            SynoTec.ShowNotificationCommand command = new SynoTec.ShowNotificationCommand();
            foreach (var arg in args)
            {
                command.setArgument(arg.Key, arg.Value);
            }
            command.toastClicked((NotificationType)args.GetInt("type"));
            if (ToastNotificationManagerCompat.WasCurrentProcessToastActivated())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => System.Windows.Application.Current.Shutdown());
            }
        }

        public bool showNotification(Notification notification)
        {
            try
            {
                ToastContentBuilder toast = new ToastContentBuilder()
                    .AddArgument("appId", applicationId)
                    .AddArgument("type", (int)notification.type)
                    .AddText(notification.Title)
                    .AddText(notification.Description);
                foreach (var arg in notification.args)
                {
                    toast.AddArgument(arg.Key, arg.Value);
                }
                toast.Show();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
