/*
 * Shows the about page, loading its picture from the Images folder under the application's base
 * directory, so that image file must sit beside the executable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelroTor {
    /// <summary>
    /// Interaction logic for AboutPage.xaml
    /// </summary>
    public partial class AboutPage: Page {
        public AboutPage() {
            InitializeComponent();
            String aboutImagePath = AppDomain.CurrentDomain.BaseDirectory + @"Images\aboutalaia.png";
            AboutImage.Source = new BitmapImage(new Uri(aboutImagePath));
        }
    }
}
