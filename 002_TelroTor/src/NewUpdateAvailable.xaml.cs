/*
 * Shows the update-offer page with the current and new version, release notes, a logo and a back
 * image loaded from the Images folder beside the executable. Both constructors fill the same
 * labels; the longer one also keeps the child map and the last-activity time, so going back can
 * rebuild SelectUserNew with them. A null user list hides the back image and moves the user-select
 * label. Choosing to install opens DownloadingUpdates with the URL and the current version, while
 * not now shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Windows.Navigation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for NewUpdateAvailable.xaml
    /// </summary>
    public partial class NewUpdateAvailable : Page
    {
        private string downloadUrl;
        string curVersion;
        List<WinUser> winUserList;
        /// <summary>
        /// Starts as an empty map, so the shorter constructor, which never sets it, passes an empty
        /// map to SelectUserNew instead of null.
        /// </summary>
        Dictionary<string, ChildInfo> childList = new Dictionary<string, ChildInfo>();
        /// <summary>
        /// Stays at default(DateTime) under the shorter constructor until one of the click handlers
        /// sets it.
        /// </summary>
        DateTime lastActivityTime;

        public NewUpdateAvailable(List<WinUser> winUserList,string downloadUrl, string newVersion, string versionInfo, string cVersion, Dictionary<string, ChildInfo> childList,DateTime lastActivity)
        {
            InitializeComponent();
            string logofilename = AppDomain.CurrentDomain.BaseDirectory + "Images\\newupdatelogo.png";
            ImageSource imgSource = new BitmapImage((new System.Uri(logofilename, System.UriKind.RelativeOrAbsolute)));
            uptodateImage.Source = imgSource;
            string backfilename = AppDomain.CurrentDomain.BaseDirectory + "Images\\backImage.png";
            ImageBrush img1 = new ImageBrush();
            img1.ImageSource = new BitmapImage((new System.Uri(backfilename, System.UriKind.RelativeOrAbsolute)));
            backImage.Fill = img1;
            this.downloadUrl = downloadUrl;
            curVersion = cVersion;
            this.winUserList = winUserList;
            this.childList = childList;
            this.lastActivityTime = lastActivity;
            // A null list hides and disables the back image, which carries the back handlers, and
            // shifts the label into the freed space.
            if (winUserList == null)
            {
                backImage.IsEnabled = false;
                backImage.Visibility = Visibility.Hidden;
                UserSelectLabel.Margin = new Thickness( 243, 40, 0, 0);
               
            }

            currentVersion.Content = "Current Version " + cVersion;
            // Appends the value to whatever caption the page markup gave the label, so that
            // caption acts as the prefix.
            NewVersion.Content = NewVersion.Content + newVersion;
            VersionInfo.Content = VersionInfo.Content + versionInfo;
        }

        /// <summary>
        /// Takes no child map or activity time, so going back from a page built here passes the
        /// empty map and the time of the back click.
        /// </summary>
        public NewUpdateAvailable(List<WinUser> winUserList,string downloadUrl, string newVersion, string versionInfo, string cVersion)
        {
            InitializeComponent();
            this.downloadUrl = downloadUrl;
            curVersion = cVersion;
            this.winUserList = winUserList;
            if (winUserList == null)
            {
                backImage.IsEnabled = false;
                backImage.Visibility = Visibility.Hidden;
                UserSelectLabel.Margin = new Thickness(243, 40, 0, 0);

            }
            string logofilename = AppDomain.CurrentDomain.BaseDirectory + "Images\\newupdatelogo.png";
            ImageSource imgSource = new BitmapImage((new System.Uri(logofilename, System.UriKind.RelativeOrAbsolute)));
            uptodateImage.Source = imgSource;
            string backfilename = AppDomain.CurrentDomain.BaseDirectory + "Images\\backImage.png";
            ImageBrush img1 = new ImageBrush();
            img1.ImageSource = new BitmapImage((new System.Uri(backfilename, System.UriKind.RelativeOrAbsolute)));
            backImage.Fill = img1;

            currentVersion.Content = "Current Version " + cVersion;
            NewVersion.Content = NewVersion.Content + newVersion;
            VersionInfo.Content = VersionInfo.Content + versionInfo;
             

        }



        private void downloadCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            // Passes a null user list to DownloadingUpdates, unlike install_Click, which passes
            // the stored list.
            this.NavigationService.Navigate(new DownloadingUpdates(null,downloadUrl,curVersion));
        }

         private void back_left_button_click(object sender, MouseButtonEventArgs e)
        {
            // Refreshed first so that SelectUserNew receives the time of this click.
            lastActivityTime = DateTime.Now;
            this.NavigationService.Navigate(new SelectUserNew(winUserList, childList,lastActivityTime));
        }
         /// <summary>
         /// Does the same as the left back button.
         /// </summary>
         private void back_right_button_click(object sender, MouseButtonEventArgs e)
         {
             lastActivityTime = DateTime.Now;
             this.NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
         }

         private void notnow_Click(object sender, RoutedEventArgs e)
         {
             // Not now ends the whole application with exit code 0 instead of navigating anywhere.
             Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
             Application.Current.Shutdown(0);
         }
         private void install_Click(object sender, RoutedEventArgs e)
         {
             lastActivityTime = DateTime.Now;
             this.NavigationService.Navigate(new DownloadingUpdates(winUserList, downloadUrl, curVersion));
         }

    }
}
