using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace TelroTor
{
    /// <summary>
    /// Shown after a log-in whose status names the newer product: asks before the device is moved
    /// to it. Migrating hands the data to Login.MigrateToPeregrine; "not now" goes on to the page
    /// the log-in would have opened.
    /// </summary>
    public partial class PeregrineMigrationConfirmation : Page
    {
        /// <summary>
        /// What the newer UI receives with -migrate: the e-mail, the AES-encrypted password, the
        /// registered device and its Windows-user to child map.
        /// </summary>
        public class Params
        {
            public string Username;
            public string Password;
            public string DeviceUuid;
            public string DeviceProfileHash;
            public Dictionary<string, string> UserMap;
        }

        private Params parameter;
        private Page nextPage;

        public PeregrineMigrationConfirmation(Params parameter, Page nextPage)
        {
            this.parameter = parameter;
            this.nextPage = nextPage;
            InitializeComponent();
        }

        private void migrate_Click(object sender, RoutedEventArgs e)
        {
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Migration confirmed" + Environment.NewLine);
            migrateButton.IsEnabled = false;
            notNowButton.IsEnabled = false;
            Login.MigrateToPeregrine(parameter);
        }

        private void notNow_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(nextPage);
        }
    }
}
