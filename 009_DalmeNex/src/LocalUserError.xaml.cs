/*
 * Shows an error page with an error icon, loaded from the Images folder under the application's
 * base directory, and a link that opens a support page. If the icon cannot be loaded, the
 * constructor shuts down the whole application with exit code -1 instead of showing the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Diagnostics;

namespace DalmeNex
{
    /// <summary>
    /// Interaction logic for LocalUserError.xaml
    /// </summary>
    public partial class LocalUserError : Page
    {
        public LocalUserError()
        {
            InitializeComponent();

            ImageSource imagesource = null;
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "Images\\icn_error.png";
                imagesource = new BitmapImage(new Uri(path));
            }
            catch (Exception ex)
            {

            }
            // imagesource is still null only when building the URI or the bitmap threw, because
            // the catch above swallows the exception.
            if (imagesource == null)
            {
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Application.Current.Shutdown(-1);
                return;
            }

            AD_Error.Source = imagesource;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.support-site.example/support") { UseShellExecute = true });
            // Marking the event handled keeps the page's own navigation from also following the
            // link once the shell has opened it.
            e.Handled = true;
        }
    }
}
