using System;
using System.Linq;
using System.Windows;

namespace SynoTec
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string APP_ID = "Galbera.ToastNotifier";
        private System.Threading.Mutex myMutex;
        private bool createNew;
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Without a "Global\" prefix the mutex name lives in this logon session's namespace,
            // so only a second start in the same session sees createNew false.
            myMutex = new System.Threading.Mutex(true, "TalvoDorApplication", out createNew);

            if(!createNew)
            {
                Application.Current.Shutdown();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Raises Startup, so the single-instance mutex is taken before anything else runs.
            base.OnStartup(e);
            // Shutdown only queues the exit, so a second instance must still skip toast
            // registration and window creation here.
            if (!createNew)
            {
                return;
            }

            BelroDor.Win10.NotificationManager.Instance.registerForNotifications(App.APP_ID);

            if (e.Args.Contains("-ToastActivated"))
            {
                // Started by Windows only for a toast click: NotificationManager acts on it and
                // then ends this process.
            }
            else
            {
                    // The window hides itself; the notifier lives in the tray icon.
                    new MainWindow();
            }
        }
    }
}
