/*
 * Runs a three-step device setup when the page loads: check-in, token update and device
 * registration. Each step is a BackgroundWorker whose completion handler either starts the next
 * step and advances the progress bar to 33, 67 and 100 percent, or switches the page to its error
 * view. All three steps write their result to the shared cResponse field, and steps are started
 * one after another from completion handlers, so each handler reads the response of its own step.
 * After registration succeeds, getChildList loads child profiles and the user-to-child map and
 * updates the Windows user objects in place, which All Set then passes to SelectUserNew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Threading;
using System.DirectoryServices;
using System.Management;
using System.ComponentModel;
using System.IO;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for DeviceSetup.xaml
    /// </summary>
    public partial class DeviceSetup : Page
    {
        /// <summary>
        /// One worker per setup step; their handlers are attached once in the constructor, and
        /// IsBusy checks keep a step from being started while it is still running.
        /// </summary>
        private readonly BackgroundWorker checkInWorker = new BackgroundWorker();
        private readonly BackgroundWorker tokenUpdateWorker = new BackgroundWorker();
        private readonly BackgroundWorker registerDeviceWorker = new BackgroundWorker();
        /// <summary>
        /// Each command is created on the UI thread just before its worker starts, and DoWork only
        /// calls execute on it.
        /// </summary>
        private CheckInCommand checkInCommand = null;
        private TokenUpdateCommand tokenUpdateCommand = null;
        private RegisterDeviceCommand registerDeviceCommand = null;
        /// <summary>
        /// Written on a worker thread by DoWork and read on the UI thread in the matching
        /// completion handler.
        /// </summary>
        private CommandResponse cResponse = null;
        /// <summary>
        /// State received from the previous page and handed on to SelectUserNew; lastActivityTime
        /// is reset to now on either button click.
        /// </summary>
        private List<WinUser> winUserList = new List<WinUser>();
        private Dictionary<string, ChildInfo> childList = new Dictionary<string, ChildInfo>();
        private DateTime lastActivityTime;
        public DeviceSetup(List<WinUser> wUserList, Dictionary<string, ChildInfo> childList, DateTime lastActivity)
        {
            winUserList = wUserList;
            this.childList = childList;
            lastActivityTime = lastActivity;
            InitializeComponent();
            // Handlers are attached here, before the Loaded event can start the first worker.
            checkInWorker.DoWork += checkInWorker_DoWork;
            checkInWorker.RunWorkerCompleted += checkInWorker_RunWorkerCompleted;
            tokenUpdateWorker.DoWork += tokenUpdateWorker_DoWork;
            tokenUpdateWorker.RunWorkerCompleted += tokenUpdateWorker_RunWorkerCompleted;
            registerDeviceWorker.DoWork += registerDeviceWorker_DoWork;
            registerDeviceWorker.RunWorkerCompleted += registerDeviceWorker_RunWorkerCompleted;
        }
        /// <summary>
        /// Returns the text before the first occurrence of pos, or an empty string when pos is
        /// absent; before("a,b,c", ",") gives "a".
        /// </summary>
        public string before(string input, string pos)
        {
            int idx = input.IndexOf(pos);
            if (idx == -1) return "";
            return input.Substring(0, idx);
        }
        /// <summary>
        /// Returns the text after the first occurrence of pos, skipping pos itself, or an empty
        /// string when pos is absent; after("a,b,c", ",") gives "b,c". getChildList chains before
        /// and after to walk delimited strings.
        /// </summary>
        public string after(string input, string pos)
        {
            int idx = input.IndexOf(pos);
            if (idx == -1) return "";
            return input.Substring(idx + pos.Length);
        }
        private void AllSet_Button_Click(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            // Passes the user list, as updated by getChildList, and the child map to the user
            // selection page.
            NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
        }

        private void TryAgain_Button_Click(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            // Navigation to Login starts before the check below, so pressing the button when it
            // reads UPGRADE both returns to Login and opens a web page in the default browser.
            NavigationService.Navigate(new Login());
            // Content becomes UPGRADE only in registerDeviceWorker_RunWorkerCompleted, when the
            // failed status mentions Upgrade.
            if (TryAgainButton.Content.Equals("UPGRADE"))
            {
                try
                {
                    // A failure to launch the browser is swallowed, so the navigation above still
                    // goes ahead.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.filter-vendor.example/pricing") { UseShellExecute = true });
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Fills the given map with child profiles from ChildListCommand, then assigns each Windows
        /// user a child through the SID-to-child map from GetSysElranexUserMapCommand. It is called
        /// with ref to this page's own childList field, so entries land in the map later passed to
        /// SelectUserNew. Each step is appended to TelroTorLog.txt, a path relative to the
        /// process's current directory.
        /// </summary>
        public void getChildList(ref Dictionary<string, ChildInfo> childList)
        {
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getChildList()" + Environment.NewLine);
            ChildListCommand childListCommand = new ChildListCommand();
            CommandResponse commandResponse = childListCommand.execute();
            string childString = commandResponse.getArgumentForIndex("ChildList");
            Dictionary<string, string> userMap = new Dictionary<string, string>();
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " childlist string " + Environment.NewLine + childString + Environment.NewLine);
            // Child records end with ';' and hold five comma-separated fields: UUID, name, age,
            // filter level and thumbnail. Text after the last ';' is never parsed, and an empty
            // string or the literal EMPTY yields no children.
            string tempStr = childString;
            try
            {
                while (tempStr.Length != 0 && !tempStr.Equals("EMPTY"))
                {
                    ChildInfo childInfoObj = new ChildInfo();
                    // For "c1,Ann,9,5,img;" index is "c1,Ann,9,5,img", giving UUID c1, name Ann,
                    // age 9, filter level 5 and thumbnail img.
                    string index = before(tempStr, ";");
                    childInfoObj.setUUID(before(index, ","));
                    index = after(index, ",");
                    childInfoObj.setName(before(index, ","));
                    index = after(index, ",");
                    childInfoObj.setAge(before(index, ","));
                    index = after(index, ",");
                    string filterLevel = before(index, ",");
                    index = after(index, ",");
                    // The thumbnail takes all remaining text, so any commas inside it are kept.
                    childInfoObj.setThumbnail(index);
                    // Records whose name field is empty, including an empty segment between two
                    // ';', are logged and not added.
                    if (childInfoObj.getName().Length != 0)
                    {
                        // Filter codes 4 to 7 map to named levels; 8 and any other value,
                        // including an empty field, fall back to Custom. In the example above, 5
                        // becomes Strict.
                        string filterName = "Custom";
                        if (filterLevel.Equals("4")) filterName = "Monitor";
                        else if (filterLevel.Equals("5")) filterName = "Strict";
                        else if (filterLevel.Equals("6")) filterName = "Moderate";
                        else if (filterLevel.Equals("7")) filterName = "Mature";
                        else if (filterLevel.Equals("8")) filterName = "Custom";
                        childInfoObj.setFilterLevel(filterName);
                        // A UUID already in the map makes Add throw; the catch below then ends
                        // parsing and keeps the children added so far.
                        childList.Add(childInfoObj.getUUID(), childInfoObj);
                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist adding id & name " + childInfoObj.getUUID() + " " + childInfoObj.getName() + Environment.NewLine);
                    }
                    else
                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist childname empty " + Environment.NewLine);
                    tempStr = after(tempStr, ";");
                }
            }
            catch (Exception ex)
            {
                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist ex " + ex.Message + Environment.NewLine);
            }
            // The user map is fetched even when child parsing stopped early, so users can still be
            // assigned.
            GetSysElranexUserMapCommand sysElranexMapCommand = new GetSysElranexUserMapCommand();
            commandResponse = sysElranexMapCommand.execute();
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get usermap" + Environment.NewLine);
            tempStr = commandResponse.getArgumentForIndex("UserMap");
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get usermap response string " + Environment.NewLine + tempStr + Environment.NewLine);
            // #Disabled# anywhere in the map string switches every user to the disabled entry and
            // skips pair parsing.
            int webDisabled = 0;
            if (tempStr.Contains("#Disabled#"))
            {
                webDisabled = 1;
            }
            else
            {
                // Map entries take the form "sid,childId;". The loop ends when no ';' remains, so
                // a trailing pair without one is ignored. A repeated SID makes Add throw, and this
                // method has no handler around that call.
                while (tempStr.Length != 0 && tempStr.Contains(";"))
                {
                    string pair = before(tempStr, ";");
                    string userSid = before(pair, ",");
                    string mappedChildId = after(pair, ",");
                    userMap.Add(userSid, mappedChildId);
                    tempStr = after(tempStr, ";");
                }
            }
            // Users are numbered 0, 1, 2 and so on in list order whatever their mapping, and app
            // blocking is reset to off for each.
            int userIndex = 0;
            for (int i = 0; i < winUserList.Count; i++)
            {
                if (webDisabled == 1)
                {
                    winUserList[i].setChildId("0");
                    winUserList[i].setChildUser(" DISABLE WEB FILTERING");
                }
                else
                {
                    try
                    {
                        string childId = "0";
                        // A user missing from the map gets child id 0, which shows as DISABLE WEB
                        // FILTERING.
                        if (userMap.ContainsKey(winUserList[i].getUserSid())) childId = userMap[winUserList[i].getUserSid()];
                        else childId = "0";
                        winUserList[i].setChildId(childId);
                        if (childId.Equals("0"))
                            winUserList[i].setChildUser(" DISABLE WEB FILTERING");
                        else winUserList[i].setChildUser(childList[childId].getName());
                    }
                    catch (KeyNotFoundException)
                    {
                        // A child id that is in the map but not in childList, for example one
                        // whose record was skipped above, throws KeyNotFoundException, and the
                        // user falls back to the disabled entry.
                        winUserList[i].setChildId("0");
                        winUserList[i].setChildUser(" DISABLE WEB FILTERING");
                    }
                }
                winUserList[i].setIndex(userIndex);
                winUserList[i].setAppBlockerStatus(false);
                userIndex++;
            }
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " winuserlist updated" + Environment.NewLine);
        }
        private void device_setup_loaded(object sender, RoutedEventArgs e)
        {
            // Starts step 1 when the page loads; the IsBusy check keeps a second Loaded event from
            // starting a parallel check-in.
            checkInCommand = new CheckInCommand();
            if (!checkInWorker.IsBusy)
            {
                checkInWorker.RunWorkerAsync();
            }
        }
        private void checkInWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread and touches no controls; an exception from execute
            // reaches the completion handler as e.Error.
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkin worker starts" + Environment.NewLine);
            cResponse = checkInCommand.execute();
        }
        private void checkInWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string status = "";
            // Status stays empty when the command threw or returned null.
            if (cResponse != null && e.Error == null) status = cResponse.getArgumentForIndex("Status");
            // Any status containing Success counts as success; anything else, including an empty
            // status, shows the error view.
            if (status.Contains("Success"))
            {
                deviceSetupProgressBar.Value = 33;
                ProgressLabel.Content = "33%";
                StepLabel.Content = "Step 2";
                DeviceStatusLabel.Content = "Setting Up Filtering";
                // Pauses two seconds on the UI thread before step 2 starts.
                Thread.Sleep(2000);
                tokenUpdateCommand = new TokenUpdateCommand();
                if (!tokenUpdateWorker.IsBusy)
                {
                    tokenUpdateWorker.RunWorkerAsync();
                }
            }
            else
            {
                // Error view: hides the progress controls and the All Set button, and shows the
                // error icon, message and Try Again button, which returns to Login.
                AllSetButton.IsEnabled = false;
                AllSetButton.Visibility = Visibility.Hidden;
                setupError.IsEnabled = true;
                DeviceSetupError.Content = "Device checkin failed.! Try Again.!";
                DeviceSetupError.IsEnabled = true;
                DeviceStatusLabel.Visibility = Visibility.Hidden;
                StepLabel.Visibility = Visibility.Hidden;
                deviceSetupProgressBar.Visibility = Visibility.Hidden;
                UserSelectLabel.Visibility = Visibility.Hidden;
                ProgressLabel.Visibility = Visibility.Hidden;
                valtedoriconstatus.Visibility = Visibility.Visible;
                string status1ImageName = System.AppDomain.CurrentDomain.BaseDirectory + "Images\\mobicipiconsetuperror.png";
                valtedoriconstatus.Source = new BitmapImage(new Uri(status1ImageName));
                DeviceSetupError.Visibility = Visibility.Visible;
                setupError.Visibility = Visibility.Visible;
                TryAgainButton.Visibility = Visibility.Visible;
                TryAgainButton.IsEnabled = true;
                errorEllipse.IsEnabled = true;
                errorEllipse.Visibility = Visibility.Visible;
            }
        }
        private void tokenUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " token update worker starts" + Environment.NewLine);
            cResponse = tokenUpdateCommand.execute();
        }
        private void tokenUpdateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string status = "";
            // e.Error is checked as well as null because cResponse still holds the check-in
            // response if the token update threw.
            if (cResponse != null && e.Error == null) status = cResponse.getArgumentForIndex("Status");
            if (status.Contains("Success"))
            {
                deviceSetupProgressBar.Value = 67;
                ProgressLabel.Content = "67%";
                StepLabel.Content = "Step 3";
                DeviceStatusLabel.Content = "Registering with Valtedor";
                // Pauses four seconds on the UI thread before step 3 starts.
                Thread.Sleep(4000);
                registerDeviceCommand = new RegisterDeviceCommand();
                if (!registerDeviceWorker.IsBusy)
                {
                    registerDeviceWorker.RunWorkerAsync();
                }
            }
            else
            {
                AllSetButton.IsEnabled = false;
                AllSetButton.Visibility = Visibility.Hidden;
                setupError.IsEnabled = true;
                DeviceSetupError.Content = "Token Update failed.! Try Again.!";
                DeviceSetupError.IsEnabled = true;
                DeviceSetupError.Visibility = Visibility.Visible;
                DeviceStatusLabel.Visibility = Visibility.Hidden;
                StepLabel.Visibility = Visibility.Hidden;
                deviceSetupProgressBar.Visibility = Visibility.Hidden;
                UserSelectLabel.Visibility = Visibility.Hidden;
                ProgressLabel.Visibility = Visibility.Hidden;
                valtedoriconstatus.Visibility = Visibility.Visible;
                string status1ImageName = System.AppDomain.CurrentDomain.BaseDirectory + "Images\\mobicipiconsetuperror.png";
                valtedoriconstatus.Source = new BitmapImage(new Uri(status1ImageName));
                setupError.Visibility = Visibility.Visible;
                TryAgainButton.Visibility = Visibility.Visible;
                TryAgainButton.IsEnabled = true;
                errorEllipse.IsEnabled = true;
                errorEllipse.Visibility = Visibility.Visible;
            }
        }
        private void registerDeviceWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " register device worker starts" + Environment.NewLine);
            cResponse = registerDeviceCommand.execute();
        }
        private void registerDeviceWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string status = "";
            if (cResponse != null && e.Error == null) status = cResponse.getArgumentForIndex("Status");
            if (status.Contains("Success"))
            {
                // Runs on the UI thread and calls both commands synchronously before progress is
                // set to 100.
                getChildList(ref childList);
                deviceSetupProgressBar.Value = 100;
                ProgressLabel.Content = "100%";
                valtedoriconstatus.Visibility = Visibility.Visible;
                string status1ImageName = System.AppDomain.CurrentDomain.BaseDirectory + "Images\\mobicipiconsetupsuccess.png";
                valtedoriconstatus.Source = new BitmapImage(new Uri(status1ImageName));
                DeviceStatusLabel.Content = "Device Registered with Valtedor";
                AllSetButton.IsEnabled = true;
                AllSetButton.Visibility = Visibility.Visible;
                AllSetButton.Foreground = new SolidColorBrush(Colors.White);
                var converter = new BrushConverter();
                // The value is an ARGB hex string that BrushConverter parses into a brush.
                AllSetButton.Background = (Brush)converter.ConvertFrom("#FF00CDA6");
            }
            else
            {
                AllSetButton.IsEnabled = false;
                AllSetButton.Visibility = Visibility.Hidden;
                // Registration failure shows the raw status text; a status mentioning Upgrade
                // relabels the button so TryAgain_Button_Click also opens the upgrade web page.
                DeviceSetupError.Content = status;
                if (status.Contains("Upgrade")) TryAgainButton.Content = "UPGRADE";
                DeviceSetupError.IsEnabled = true;
                DeviceSetupError.Visibility = Visibility.Visible;
                setupError.IsEnabled = true;
                DeviceStatusLabel.Visibility = Visibility.Hidden;
                StepLabel.Visibility = Visibility.Hidden;
                deviceSetupProgressBar.Visibility = Visibility.Hidden;
                UserSelectLabel.Visibility = Visibility.Hidden;
                ProgressLabel.Visibility = Visibility.Hidden;
                valtedoriconstatus.Visibility = Visibility.Visible;
                string status1ImageName = System.AppDomain.CurrentDomain.BaseDirectory + "Images\\mobicipiconsetuperror.png";
                valtedoriconstatus.Source = new BitmapImage(new Uri(status1ImageName));
                setupError.Visibility = Visibility.Visible;
                TryAgainButton.Visibility = Visibility.Visible;
                TryAgainButton.IsEnabled = true;
                errorEllipse.IsEnabled = true;
                errorEllipse.Visibility = Visibility.Visible;
            }
        }
    }
}
