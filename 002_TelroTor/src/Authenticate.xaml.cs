/*
 * Start page that loads its logo and background from a given image folder and offers two routes.
 * One route moves to the Login page. The other sends a device list request and opens DeviceSetup.
 * Exceptions on either route are appended to WeldaRelLog.txt rather than shown in the UI.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Net.NetworkInformation;
using System.IO;
using System.ServiceProcess;
using System.Security.Principal;
using System.Management;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for Authenticate.xaml
    /// </summary>
    public partial class Authenticate : Page
    {
            /// <summary>
            /// Folder the two images are loaded from; only the constructor sets it.
            /// </summary>
            string imagePath;
        public Authenticate(string imgPath)
        {
            imagePath = imgPath;
            InitializeComponent();

            // Both image paths are imgPath plus a file name, and Uri here needs an absolute path,
            // so imgPath must be an absolute folder.
            logo.Source = new BitmapImage(new Uri(imagePath + "\\galbera_logo.png"));
            backImage.Source = new BitmapImage(new Uri(imagePath + "\\A_instructionpage_popover_bg.png"));
        }

        private void Login(object sender, MouseButtonEventArgs e)
        {
            
            try
            {
                NavigationService.Navigate(new TelroTor.Login());
            }
            catch(Exception ex)
            {
                // The log path is relative, so the file is written in the process's current
                // directory; hh gives a 12-hour clock with no AM/PM marker.
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Login Exception:" + ex.Message + Environment.NewLine);
            }
            
            
        }

        private void SetupAuth(object sender, MouseButtonEventArgs e)
        {
            
            try
            {
                GetDeviceListCommand deviceList = new GetDeviceListCommand();
                deviceList.execute();
                // DeviceSetup starts with an empty user list, an empty child dictionary and the
                // current time as its last activity.
                NavigationService.Navigate(new DeviceSetup(new List<WinUser>(), new Dictionary<string, ChildInfo>(), DateTime.Now));
            }
            catch(Exception ex)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " SetupAuth Exception:" + ex.Message + Environment.NewLine);
            }
        }

    }
}
