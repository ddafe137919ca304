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
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            bool createNew;
            myMutex = new System.Threading.Mutex(true, "TalvoDorApplication", out createNew);

            if(!createNew)
            {
                Application.Current.Shutdown();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            BelroDor.Win10.NotificationManager.Instance.registerForNotifications(App.APP_ID);

            if (e.Args.Contains("-ToastActivated"))
            {
            }
            else
            {
                    new MainWindow().Show();
            }

            base.OnStartup(e);
        }
    }
}
