/*
 * Shows a page stating that the installed version is current, with a back control that returns to
 * the user selection page. The constructor keeps the user list, child map and last-activity time
 * only so it can hand them on unchanged to SelectUserNew. Both back handlers set the activity time
 * to the current time before navigating.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for ValtedorUptodate.xaml
    /// </summary>
    public partial class ValtedorUptodate : Page
    {
        private List<WinUser> winUserList;
        private Dictionary<String, ChildInfo> childList = new Dictionary<string, ChildInfo>();
        private DateTime lastActivityTime;
        public ValtedorUptodate(List<WinUser> winUserList, Dictionary<String, ChildInfo> childList, String cVersion, bool notifierMessage, DateTime lastActivity)
        {
            InitializeComponent();
            this.winUserList = winUserList;
            this.childList = childList;
            this.lastActivityTime = lastActivity;
            // Without a user list, the back image is hidden and disabled, and the selection label
            // gets a fixed margin instead.
            if (winUserList == null)
            {
                backImage.IsEnabled = false;
                backImage.Visibility = Visibility.Hidden;
                UserSelectLabel.Margin = new Thickness(262, 40, 0, 0);
            }
            currentVersion.Content = "Current Version " + cVersion;
            // Both images are read from an Images folder under the application base directory, so
            // the paths depend on where the program is installed.
            String uptoDateImg = AppDomain.CurrentDomain.BaseDirectory + "Images\\newupdatelogo.png";
            uptodateImage.Source = new BitmapImage(new Uri(uptoDateImg));

            String backBtnUri = AppDomain.CurrentDomain.BaseDirectory + "Images\\backImage.png";
            backImage.Fill = new ImageBrush { ImageSource = new BitmapImage(new Uri(backBtnUri)) };
        }

        private void back_left_button_click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
        }

        private void back_right_button_click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
        }
    }
}
