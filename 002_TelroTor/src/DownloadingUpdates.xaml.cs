/*
 * Downloads an update installer and, once it is complete, checks its signature, launches it and
 * closes the application. Ticking startDownloadCheckBox in the constructor starts the download.
 * WebClient progress events update a percentage label, and the completion handler decides between
 * showing an error and running the installer. exeName links the two steps, since the file is saved
 * under that relative name and later started by it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.IO;
using System.Net;
using System.Diagnostics;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for DownloadingUpdates.xaml
    /// </summary>
    public partial class DownloadingUpdates : Page
    {
        public DownloadingUpdates(List<WinUser> winUserList, string downloadUrl, string curVersion)
        {
            this.downloadUrl = downloadUrl;
            this.curVersion = curVersion;
            this.winUserList = winUserList;
            InitializeComponent();
            ImageBrush backImageBrush = new ImageBrush();
            String backImagePath = AppDomain.CurrentDomain.BaseDirectory + @"Images\ic_back.png";
            backImageBrush.ImageSource = new BitmapImage(new Uri(backImagePath));
            currentVersion.Content = "Current Verion "+curVersion;
            // Setting IsChecked raises the Checked event, which runs startDownloadCheckBox_Checked
            // when that handler is wired to it and so begins the download at once.
            startDownloadCheckBox.IsChecked = true;
        }

        private string exeName="";

        /// <summary>
        /// Only errors thrown while the download is being set up land in this catch; failures
        /// during the transfer arrive in Completed through e.Error.
        /// </summary>
        private void startDownloadCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                WebClient wc = new WebClient();
                wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Completed);
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
                int pos = downloadUrl.LastIndexOf('/');
                // The saved file name is the text after the last '/', so ".../files/setup.exe"
                // becomes "setup.exe", a path relative to the current directory.
                exeName = downloadUrl.Substring(pos + 1);
                wc.DownloadFileAsync(
                    // Param1 = Link of file
                    new System.Uri(downloadUrl),
                    // Param2 = Path to save
                    exeName
                );
            }
            catch (Exception ex)
            {
                statusLabel.Content="Error downloading updates..Try later.!";
            }
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // The label shows the whole-number percentage, for example "42%".
            progressBar.Content = e.ProgressPercentage + "%";
        }




        /// <summary>
        /// Any download error shows a message, hides the wait label and keeps the application
        /// running.
        /// </summary>
        private void Completed(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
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
                        // On a failed check the page shows an error and returns without running
                        // the file or shutting down.
                        statusLabel.Content = "Error in downloading updates.Try Again.!";
                        return;
                    }
                    statusLabel.Content="Download Complete...installing";
                    try
                    {
                        if(!exeName.Equals(""))
                            Process.Start(new ProcessStartInfo(exeName) { UseShellExecute = true });
                    }
                    catch(Exception ex)
                    {
                        // Even when the installer cannot be started, the application exits with
                        // code 0.
                        Application.Current.ShutdownMode = ShutdownMode.OnLastWindowClose;
                        Application.Current.Shutdown(0);
                        return;
                    }
                    Application.Current.ShutdownMode = ShutdownMode.OnLastWindowClose;
                    Application.Current.Shutdown(0);
                }
            
        }

        /// <summary>
        /// Set once by the constructor and read when the download starts.
        /// </summary>
        private string downloadUrl;
        private string curVersion;
        private List<WinUser> winUserList;
    }
}
