/*
 * Shows the update-check page with a back arrow loaded from the Images folder and a fixed version
 * text. Both back handlers navigate to SelectUser.xaml through the page's NavigationService, which
 * is null unless the page is hosted in a navigation container.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for CheckForUpdates.xaml
    /// </summary>
    public partial class CheckForUpdates : Page
    {
        public CheckForUpdates()
        {
            InitializeComponent();
            ImageBrush backImageBrush = new ImageBrush();
            String backImagePath = AppDomain.CurrentDomain.BaseDirectory + @"Images\ic_back.png";
            backImageBrush.ImageSource = new BitmapImage(new Uri(backImagePath));
            backImage.Fill = backImageBrush;
            currentVersion.Content = "current verion 2.1.4, last checked on 20/08/2014 12:01AM";
        }

        private void back_left_button_click(object sender, MouseButtonEventArgs e)
        {
            NavigationService.Navigate(new Uri("SelectUser.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Does exactly what the left back button does.
        /// </summary>
        private void back_right_button_click(object sender, MouseButtonEventArgs e)
        {
            NavigationService.Navigate(new Uri("SelectUser.xaml", UriKind.Relative));
        }
    }
}
