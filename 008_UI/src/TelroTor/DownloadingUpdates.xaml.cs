/*
 * Downloads an update installer, shows its progress, and launches it before shutting the
 * application down. The constructor stores the URL and version, and checking startDownloadCheckBox
 * starts a WebClient download whose progress and completion events update the page labels. A
 * finished download must pass the signature check before it is started. Once it has started, or
 * failed to start, the application exits with code 0.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Management;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Net;
using System.ComponentModel;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for DownloadingUpdates.xaml
    /// </summary>
    public partial class DownloadingUpdates : Page
    {
        List<WinUser> winUserList;
        string downloadUrl;
        string curVersion;
        /// <summary>
        /// File name of the downloaded installer, set from the URL just before the download starts;
        /// while it is empty, Completed skips both the signature check and the launch.
        /// </summary>
        string exeName = "";

        public DownloadingUpdates(List<WinUser> winUserList, string downloadUrl, string curVersion)
        {
            this.downloadUrl = downloadUrl;
            this.curVersion = curVersion;
            this.winUserList = winUserList;
            InitializeComponent();
            ImageBrush back = new ImageBrush();
            string backImageName = System.AppDomain.CurrentDomain.BaseDirectory + "Images\\ic_back.png";
            back.ImageSource = new BitmapImage(new Uri(backImageName));
            currentVersion.Content = "current verion " + curVersion;
            startDownloadCheckBox.IsChecked = true;
        }

        private void startDownloadCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                WebClient wc = new WebClient();
                wc.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
                wc.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(ProgressChanged);
                // The name is the text after the last '/', so a URL ending in /files/setup.exe is
                // saved as setup.exe in the current working directory; a URL with no '/' uses the
                // whole URL as the name.
                int lastIndex = downloadUrl.LastIndexOf('/');
                exeName = downloadUrl.Substring(lastIndex + 1);

                // Returns at once; transfer errors arrive later in Completed as e.Error, while the
                // catch here covers only failures raised while starting, such as an invalid URL.
                wc.DownloadFileAsync(new Uri(downloadUrl), exeName);
            }
            catch (Exception)
            {
                statusLabel.Content = "Error downloading updates..Try later.!";
            }
        }
        private void ProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // Shows the percentage as text, for example 42%.
            progressBar.Content = e.ProgressPercentage.ToString() + "%";
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            // A failed download leaves the application running with the error message shown.
            if (e.Error != null)
            {
                statusLabel.Content = "Error in downloading updates.Try Again.!";
                statusLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                waitLabel.Visibility = Visibility.Hidden;
            }
            else
            {
                // An installer whose signature does not verify was replaced or altered on its way.
                if (!exeName.Equals("") && !WinApi.IsSignatureTrusted(exeName))
                {
                    statusLabel.Content = "Error in downloading updates.Try Again.!";
                    return;
                }
                statusLabel.Content = "Download Complete...installing";
                try
                {
                    if (!exeName.Equals(""))
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(exeName) { UseShellExecute = true });
                }
                catch (Exception)
                {
                    // The application exits with code 0 even when the installer could not be
                    // started.
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    Application.Current.Shutdown(0);
                    return;
                }
                // Exits once the installer process has been started, leaving the installer running
                // on its own.
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Application.Current.Shutdown(0);
            }

        }
    }
}
