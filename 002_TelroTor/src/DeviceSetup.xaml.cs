/*
 * Runs a three-stage device setup page: check-in, token update and device registration. Each stage
 * runs one command on its own BackgroundWorker, and its completion handler starts the next stage
 * only when the Status argument contains "Success", moving the progress bar to 33, 67 and 100. All
 * three stages write their result into the shared cResponse field; this works because each later
 * stage is started only from the previous stage's completion handler. After registration succeeds,
 * getChildList fetches the child profiles and the map from Windows users to children, rewrites
 * each WinUser in the shared list, and only then enables the button to user selection. A failed
 * stage hides the progress widgets and shows an error with a button back to login.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for DeviceSetup.xaml
    /// </summary>
    public partial class DeviceSetup : Page
    {
        /// <summary>
        /// There is one worker per stage. Handlers are attached once in the constructor, and the
        /// IsBusy checks keep any worker from being started twice at once.
        /// </summary>
        private readonly BackgroundWorker checkInWorker = new BackgroundWorker();
        private readonly BackgroundWorker tokenUpdateWorker = new BackgroundWorker();
        private readonly BackgroundWorker registerDeviceWorker = new BackgroundWorker();
        
        private CheckInCommand checkInCommand = null;
        private TokenUpdateCommand tokenUpdateCommand = null;
        private RegisterDeviceCommand registerDeviceCommand = null;
        /// <summary>
        /// Holds the response of whichever stage ran last: each DoWork overwrites it and the
        /// matching completion handler reads it. It stays null if the first command throws before
        /// returning.
        /// </summary>
        private CommandResponse cResponse = null;
        /// <summary>
        /// Both collections are replaced by the caller's instances in the constructor, so entries
        /// added and users rewritten by getChildList are seen by every page holding the same
        /// objects.
        /// </summary>
        private List<WinUser> winUserList = new List<WinUser>();
        private Dictionary<string, ChildInfo> childList = new Dictionary<string, ChildInfo>();
        /// <summary>
        /// Refreshed on each button click and handed to the next page, which uses it for its
        /// inactivity check.
        /// </summary>
        private DateTime lastActivityTime;

        /// <summary>
        /// Returns the text before the first occurrence of pos, or an empty string when pos is
        /// absent; for example, before("a::b::c", "::") gives "a".
        /// </summary>
        public string before(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1)
                return "";
            return input.Substring(0, index);
        }

        /// <summary>
        /// Returns the text after the first occurrence of pos, or an empty string when pos is
        /// absent, which is what ends the parsing loops in getChildList; for example,
        /// after("a::b::c", "::") gives "b::c".
        /// </summary>
        public string after(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1)
                return "";
            return input.Substring(index + pos.Length);
        }

        /// <summary>
        /// Adds to the dictionary it is given without clearing it, so earlier entries stay and a
        /// UUID already present makes Add throw. The only caller passes the childList field by ref,
        /// so the parameter and the field are the same dictionary. It calls two commands
        /// synchronously on the thread running the registration completion handler.
        /// </summary>
        public void getChildList(ref Dictionary<string, ChildInfo> childList)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getChildList()" + Environment.NewLine);
            ChildListCommand command = new ChildListCommand();
            CommandResponse response = command.execute();
            // Expected shape: records separated by ";", each
            // "uuid::name::age::filterCode::thumbnail"; the literal EMPTY means there are no
            // children.
            string tchildList = response.getArgumentForIndex("ChildList");
            Dictionary<string, string> userChildMap = new Dictionary<string, string>();

            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " childlist string " + Environment.NewLine + tchildList + Environment.NewLine);

            string childlistresponse = tchildList;
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getChildList() " + childlistresponse + Environment.NewLine);
            try
            {
                // Each pass consumes one record. For example, "u1::Ann::9::5::img;" gives UUID u1,
                // name Ann, age 9, code 5 → Strict and thumbnail img; after() then leaves an empty
                // string and the loop stops. A last record without a trailing ";" yields an empty
                // record from before(), fails the name check and is dropped.
                while (childlistresponse.Length > 0 && childlistresponse.Equals("EMPTY") == false)
                {
                    ChildInfo childInfo = new ChildInfo();
                    string record = before(childlistresponse, ";");
                    childInfo.setUUID(before(record, "::"));
                    record = after(record, "::");
                    childInfo.setName(before(record, "::"));
                    record = after(record, "::");
                    childInfo.setAge(before(record, "::"));
                    record = after(record, "::");
                    string filterCode = before(record, "::");
                    record = after(record, "::");
                    // Everything left after the fourth "::" becomes the thumbnail, so the
                    // thumbnail may itself contain "::".
                    childInfo.setThumbnail(record);
                    // Records without a name, including empty records, are logged and skipped.
                    if (childInfo.getName().Length > 0)
                    {
                        // Codes 4 to 7 map to the named levels. Code 8, any other code, or a
                        // missing code falls back to Custom.
                        string filterLevel = "Custom";
                        if (filterCode.Equals("4"))
                            filterLevel = "Monitor";
                        else if (filterCode.Equals("5"))
                            filterLevel = "Strict";
                        else if (filterCode.Equals("6"))
                            filterLevel = "Moderate";
                        else if (filterCode.Equals("7"))
                            filterLevel = "Mature";
                        else if (filterCode.Equals("8"))
                            filterLevel = "Custom";
                        childInfo.setFilterLevel(filterLevel);
                        // A UUID already in the dictionary throws ArgumentException here. The
                        // catch below then abandons the remaining records, but the user-map step
                        // still runs.
                        childList.Add(childInfo.getUUID(), childInfo);
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist adding id & name " +childInfo.getUUID() + " " + childInfo.getName()  + Environment.NewLine);
                    }
                    else
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist childname empty " + Environment.NewLine);
                    childlistresponse = after(childlistresponse, ";");
                }

            }
            catch (Exception e)
            {
    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist ex " + e.Message + Environment.NewLine);
            }

            // The second command fetches the map from Windows user SIDs to child UUIDs.
            GetSysElranexUserMapCommand command2 = new GetSysElranexUserMapCommand();
            response = command2.execute();
                                
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get usermap" + Environment.NewLine);
            childlistresponse = response.getArgumentForIndex("UserMap");
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get usermap response string "+Environment.NewLine + childlistresponse + Environment.NewLine);
            int disableWebfiltering = 0;
            // This marker anywhere in the string sends every Windows user to the disable-filtering
            // entry, and pair parsing is skipped.
            if (childlistresponse.Contains("#Disabled#"))
            {
                disableWebfiltering = 1;
            }
            else
            {
                // Pairs have the form "sid,uuid;" and the loop runs while a ";" remains, so a
                // final pair without ";" is ignored. For example, "s1,u1;s2,0;" maps s1→u1 and
                // s2→0. A repeated SID makes Add throw, and that exception is not caught in this
                // method.
                while (childlistresponse.Length > 0 && childlistresponse.Contains(";"))
                {
                    string pair = before(childlistresponse, ";");
                    string userSid = before(pair, ",");
                    string uuid = after(pair, ",");
                    userChildMap.Add(userSid, uuid);
                    childlistresponse = after(childlistresponse, ";");
                }
            }

            int winUserIndex = 0;
            for (int i = 0; i < winUserList.Count; i++)
            {
              // A user gets child id "0" with the DISABLE WEB FILTERING label when filtering is
              // disabled, when its SID is unmapped or mapped to "0", or when its UUID is missing
              // from childList (the KeyNotFoundException path). Otherwise it gets the mapped UUID
              // and that child's name.
              if (disableWebfiltering == 1)
                {
                    winUserList[i].setChildId("0");
                    winUserList[i].setChildUser(" DISABLE WEB FILTERING");
                }
              else
                {
                    try
                    {
                        string uuid = "0";
                        if (userChildMap.ContainsKey(winUserList[i].getUserSid()))
                            uuid = userChildMap[winUserList[i].getUserSid()];
                        else
                            uuid = "0";
                        winUserList[i].setChildId(uuid);
                        if (uuid.Equals("0"))
                            winUserList[i].setChildUser(" DISABLE WEB FILTERING");
                        else
                            winUserList[i].setChildUser(childList[uuid].getName());
                    }
                    catch (KeyNotFoundException)
                    {
                        winUserList[i].setChildId("0");
                        winUserList[i].setChildUser(" DISABLE WEB FILTERING");
                    }
                }
                // Index is rewritten to the list position from 0, and app-blocker status is reset
                // to false for every user.
                winUserList[i].setIndex(winUserIndex);
                winUserList[i].setAppBlockerStatus(false);
                winUserIndex++;  
              
            }
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " winuserlist updated" + Environment.NewLine);
        }
        /// <summary>
        /// Keeps the caller's list and dictionary by reference and wires the stage workers. The
        /// chain itself starts from the Loaded handler.
        /// </summary>
        public DeviceSetup(List<WinUser> wUserList, Dictionary<string, ChildInfo> childList,DateTime lastActivity )
        {
            winUserList = wUserList;
            this.childList = childList;
            lastActivityTime = lastActivity;
            InitializeComponent();
            checkInWorker.DoWork += new DoWorkEventHandler(checkInWorker_DoWork);
            checkInWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(checkInWorker_RunWorkerCompleted);
            tokenUpdateWorker.DoWork += new DoWorkEventHandler(tokenUpdateWorker_DoWork);
            tokenUpdateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(tokenUpdateWorker_RunWorkerCompleted);
            registerDeviceWorker.DoWork += new DoWorkEventHandler(registerDeviceWorker_DoWork);
            registerDeviceWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(registerDeviceWorker_RunWorkerCompleted);
        }

        private void AllSet_Button_Click(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            // Passes the same list and dictionary, as updated by getChildList, to the
            // user-selection page.
            NavigationService.Navigate(new SelectUserNew( winUserList,childList,lastActivityTime));
        }

        private void TryAgain_Button_Click(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            NavigationService.Navigate(new Login());
            // The button reads UPGRADE only after a registration failure whose message contains
            // "Upgrade". In that case the pricing page is also opened through the shell, and any
            // launch error is ignored. Navigation to Login happens first either way.
            if (TryAgainButton.Content.Equals("UPGRADE"))
            {
                try
                {
                    Process.Start(new ProcessStartInfo("https://www.vendor.example/pricing") { UseShellExecute = true });
                }
                catch (Exception)
                {
                }
            }
        }

        private void device_setup_loaded(object sender, RoutedEventArgs e)
        {
            // Starts stage one each time the page loads, with a new command object for each run.
            checkInCommand = new CheckInCommand();
            if (!checkInWorker.IsBusy)
            {
                checkInWorker.RunWorkerAsync();
            }
        }

        private void checkInWorker_DoWork(object sender,DoWorkEventArgs e)
        {
File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkin worker starts" + Environment.NewLine);
            // Runs on a worker thread; an exception thrown here reaches the completion handler as
            // e.Error, which leaves errorMsg empty.
            cResponse = checkInCommand.execute();
        }

        /// <summary>
        /// Success is a case-sensitive substring match on the Status argument; a null response or
        /// a worker error leaves errorMsg empty and takes the failure branch.
        /// </summary>
        private void checkInWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string errorMsg = "";
            if (cResponse != null && e.Error == null)
                errorMsg = cResponse.getArgumentForIndex("Status");
            if (errorMsg.Contains("Success"))
            {
                // On success the page shows 33% and Step 2, and the handler then sleeps 2000 ms on
                // its own thread before starting the token update.
                deviceSetupProgressBar.Value = 33;
                ProgressLabel.Content = "33%";
                StepLabel.Content = "Step 2";
                DeviceStatusLabel.Content = "Setting Up Filtering";
                Thread.Sleep(2000);
                tokenUpdateCommand = new TokenUpdateCommand();
                if (!tokenUpdateWorker.IsBusy)
                {
                    tokenUpdateWorker.RunWorkerAsync();
                }              
            }
            else
            {
                // The failure view hides AllSet and the progress widgets. It shows the error text,
                // an error image loaded by absolute path from the Images folder under the
                // application base directory, and the Try Again button.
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
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\alaiaiconsetuperror.png";
                valtedoriconstatus.Source = new BitmapImage(new Uri(filePath));
                DeviceSetupError.Visibility = Visibility.Visible;
                setupError.Visibility = Visibility.Visible;
                TryAgainButton.Visibility = Visibility.Visible;
                TryAgainButton.IsEnabled = true;
                DeviceStatusLabel.Margin = new Thickness(200, 210, 0, 0);
                errorEllipse.IsEnabled = true;
                errorEllipse.Visibility = Visibility.Visible;
            }
        }
        private void tokenUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " token update worker starts" + Environment.NewLine);
            cResponse = tokenUpdateCommand.execute();
        }
        /// <summary>
        /// Uses the same Status test as check-in. Success moves to 67% and Step 3, then sleeps 4000
        /// ms before starting registration.
        /// </summary>
        private void tokenUpdateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string errorMsg = "";
            if (cResponse != null && e.Error == null)
                errorMsg = cResponse.getArgumentForIndex("Status");
            if (errorMsg.Contains("Success"))
            {
                deviceSetupProgressBar.Value = 67;
                ProgressLabel.Content = "67%";
                StepLabel.Content = "Step 3";
                DeviceStatusLabel.Content = "Registering with Galbera";
                Thread.Sleep(4000);
                registerDeviceCommand = new RegisterDeviceCommand();
                if (!registerDeviceWorker.IsBusy)
                {
                    registerDeviceWorker.RunWorkerAsync();
                }

            }
            else
            {
                // Shows the same failure view as check-in, with a token-update message.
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
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\alaiaiconsetuperror.png";
                valtedoriconstatus.Source = new BitmapImage(new Uri(filePath));
                setupError.Visibility = Visibility.Visible;
                TryAgainButton.Visibility = Visibility.Visible;
                TryAgainButton.IsEnabled = true;
                DeviceStatusLabel.Margin = new Thickness(200, 210, 0, 0);
                errorEllipse.IsEnabled = true;
                errorEllipse.Visibility = Visibility.Visible;
            }
        }

        private void registerDeviceWorker_DoWork(object sender,DoWorkEventArgs e)
        {
File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " register device worker starts" + Environment.NewLine);
            cResponse = registerDeviceCommand.execute();
        }

        /// <summary>
        /// On success the child data is fetched before AllSet is enabled, so the user-selection
        /// page receives the refreshed mapping.
        /// </summary>
        private void registerDeviceWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string errorMsg = "";
            if(cResponse != null && e.Error == null)
                errorMsg = cResponse.getArgumentForIndex("Status");
            if (errorMsg.Contains("Success"))
            {
                getChildList(ref childList);
                deviceSetupProgressBar.Value = 100;
                ProgressLabel.Content = "100%";
                valtedoriconstatus.Visibility = Visibility.Visible;
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\alaiaiconsetupsuccess.png";
                valtedoriconstatus.Source = new BitmapImage(new Uri(filePath));
                DeviceStatusLabel.Content = "Device Registered with Galbera";
                AllSetButton.IsEnabled = true;
                AllSetButton.Visibility = Visibility.Visible;
                AllSetButton.Foreground = new SolidColorBrush(Colors.White);
                BrushConverter bc = new BrushConverter();
                AllSetButton.Background = (Brush)bc.ConvertFrom("#FF003A9E");
                DeviceStatusLabel.Margin = new Thickness(200, 210, 0, 0);
            }
            else
            {
                AllSetButton.IsEnabled = false;
                AllSetButton.Visibility = Visibility.Hidden;
                // The Status text is shown as received; it is empty when the response was null or
                // the worker failed. Text containing "Upgrade" relabels Try Again, which
                // TryAgain_Button_Click checks.
                DeviceSetupError.Content = errorMsg;
                if (errorMsg.Contains("Upgrade"))
                    TryAgainButton.Content = "UPGRADE";
                DeviceSetupError.IsEnabled = true;
                DeviceSetupError.Visibility = Visibility.Visible;
                setupError.IsEnabled = true;
                DeviceStatusLabel.Visibility = Visibility.Hidden;
                StepLabel.Visibility = Visibility.Hidden;
                deviceSetupProgressBar.Visibility = Visibility.Hidden;
                UserSelectLabel.Visibility = Visibility.Hidden;
                ProgressLabel.Visibility = Visibility.Hidden;
                valtedoriconstatus.Visibility = Visibility.Visible;
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\alaiaiconsetuperror.png";
                valtedoriconstatus.Source = new BitmapImage(new Uri(filePath));
                setupError.Visibility = Visibility.Visible;
                TryAgainButton.Visibility = Visibility.Visible;
                TryAgainButton.IsEnabled = true;
                DeviceStatusLabel.Margin = new Thickness(200, 210, 0, 0);
                errorEllipse.IsEnabled = true;
                errorEllipse.Visibility = Visibility.Visible;
            }
        }
    }
}
