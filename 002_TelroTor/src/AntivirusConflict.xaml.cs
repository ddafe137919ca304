/*
 * Builds a WPF page that shows two images loaded from the Images folder next to the executable. If
 * creating the first image throws, the whole application shuts down with exit code -1 and the page
 * is never filled in.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for AntivirusConflict.xaml
    /// </summary>
    public partial class AntivirusConflict : Page
    {
        public AntivirusConflict()
        {
            InitializeComponent();

            ImageSource imgsrc = null;
            string strBitmapPath;
            try
            {
                strBitmapPath = System.AppDomain.CurrentDomain.BaseDirectory + "Images\\aboutalaia.png";
                imgsrc = new BitmapImage(new Uri(strBitmapPath));
            }
            catch (Exception ae)
            {
                // With explicit shutdown mode, only the Shutdown call below ends the process;
                // return then skips the rest of the constructor.
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Application.Current.Shutdown(-1);
                return;
            }
            valtedorWarning.Source = imgsrc;
            string kasperskySource = System.AppDomain.CurrentDomain.BaseDirectory + "Images\\kaspersky.png";
            // This second load has no try block, so a failure here propagates out of the
            // constructor.
            ImageSource kaspersky = new BitmapImage(new Uri(kasperskySource));
            antivirusImage.Source = kaspersky;
        }
    }
}
