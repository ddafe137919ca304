/*
 * Drives a WPF login page. A click validates the email and password, then runs an initialize
 * command once on a background worker and an authentication command on a second worker. A
 * successful login is routed by the first command-line argument. With -u the app checks out and
 * exits. With any other argument it loads child profiles and navigates to user selection. With no
 * argument it scans local Windows accounts, reads the device registration state from the registry,
 * and navigates to user selection or device setup. The shared cResponse field carries each
 * worker's reply from DoWork to its completion handler on the UI thread. Update arguments reroute
 * navigation once the page has loaded.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace TelroTor
{
    public partial class Login : System.Windows.Controls.Page
    {
        /// <summary>
        /// Set on each login click and on the pricing button, then handed to whichever page comes
        /// next. The first constructor logs it before any assignment, so that log line shows the
        /// default DateTime.
        /// </summary>
        DateTime lastActivityTime;
        /// <summary>
        /// Null until the first startTimer call, and created anew by every call after that;
        /// stopTimer checks for null for this reason.
        /// </summary>
        DispatcherTimer updateTimer;
        /// <summary>
        /// Returns the text ahead of the first occurrence of pos, or "" when pos is absent, so a
        /// missing separator and an empty leading field look alike. For example, before("a::b",
        /// "::") gives "a" and before("ab", "::") gives "".
        /// </summary>
        public string before(string input, string pos)
        {
            int end = input.IndexOf(pos);
            if (end == -1)
                return "";
            else
                return input.Substring(0, end);
        }
        /// <summary>
        /// Returns everything after the first occurrence of pos, or "" when pos is absent; the
        /// parsing loops below rely on that "" to end. For example, after("a::b::c", "::") gives
        /// "b::c".
        /// </summary>
        public string after(string input, string pos)
        {
            int sta = input.IndexOf(pos);
            if (sta == -1)
                return "";
            else
                return input.Substring(sta + pos.Length);
        }
        /// <summary>
        /// Builds the selectable Windows users from two sources. WMI supplies the local accounts
        /// with their names, SIDs and status flags, and NetUserEnum supplies each account's
        /// privilege level. Each kept account gets a display name, a type label, its SID and an
        /// unmapped child.
        /// </summary>
        public void getWindowsUsersList(ref List<WinUser> winuser)
        {
            // Any exception stops the scan without a message, leaving in the list only the users
            // added before it.
            try
            {
                string admindomain = string.Empty; 
                // The query returns local accounts only; each row is a candidate WinUser.
                ManagementObjectSearcher winuserlist = new ManagementObjectSearcher("SELECT * FROM Win32_UserAccount Where LocalAccount = 'true'");
                ManagementObjectCollection result = winuserlist.Get();
                int entriesread, totalentries, resumeHandle = 0, i;
                IntPtr bufptr;
                // Level 1 with filter 0 and a preferred length of -1 asks for every account in one
                // buffer. The privilege levels read from it label the WMI rows below.
                NetworkAPI.NetUserEnum(null, 1, 0, out bufptr, -1, out entriesread, out totalentries, out resumeHandle);
                // Sized by the count actually read. When the call returns no entries, the array is
                // empty, the privilege loop below finds no match, and the user type stays unset.
                NetworkAPI.USER_INFO_1[] userlist = new NetworkAPI.USER_INFO_1[entriesread];
                if (entriesread > 0)
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() entry>0 " + Environment.NewLine);
                    // Walks a copy of the pointer so that bufptr still holds the start of the
                    // buffer for NetApiBufferFree.
                    IntPtr temp = bufptr;
                    for (i = 0; i < entriesread; i++)
                    {
                        userlist[i] = (NetworkAPI.USER_INFO_1)Marshal.PtrToStructure(temp, typeof(NetworkAPI.USER_INFO_1));
                        // Advances by one struct size per entry.
                        temp = IntPtr.Add(temp, Marshal.SizeOf(typeof(NetworkAPI.USER_INFO_1)));
                    }
                    // Freed only after every entry has been copied into managed structs, so
                    // userlist stays usable afterwards.
                    NetworkAPI.NetApiBufferFree(bufptr);
                }
                foreach (ManagementObject obj  in result)
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() name " + obj["Name"].ToString() + Environment.NewLine);
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() AccountType " + obj["AccountType"].ToString() + Environment.NewLine);
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() LocalAccount " + obj["LocalAccount"].ToString() + Environment.NewLine);
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() Disabled " + obj["Name"].ToString() + Environment.NewLine);
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() domain " + obj["Domain"].ToString() + Environment.NewLine);
                    WinUser single = new WinUser();
                    
                    // Skips the built-in Administrator, the home-group account, any AccountType
                    // other than 512, non-local accounts and disabled accounts. A skipped
                    // Administrator row only records its domain.
                    if (obj["Name"].ToString() == "Administrator" || obj["Name"].ToString() == "HomeGroupUser$" || obj["AccountType"].ToString() != "512" || obj["LocalAccount"].ToString() == "False" || obj["Disabled"].ToString() == "True")
                    {
                        if (obj["Name"].ToString() == "Administrator")
                            admindomain = obj["Domain"].ToString();
                    }
                    else
                    {
                        // Prefers the full name for display and falls back to the login name when
                        // FullName is empty.
                        if (obj["FullName"].Equals(""))
                            single.setUserName(obj["Name"].ToString());
                        else
                            single.setUserName(obj["FullName"].ToString());
                        // Matches the WMI row to the NetUserEnum entry by login name. A privilege
                        // other than guest, user or admin leaves the type unset.
                        for (i = 0; i < entriesread; i++)
                        {
                            if (userlist[i].usri1_name.Equals(obj["Name"]))
                            {
                                if (userlist[i].usri1_priv == NetworkAPI.USER_PRIV_GUEST)
                                {
                                    single.setUserType("Guest User");
                                }
                                else if (userlist[i].usri1_priv == NetworkAPI.USER_PRIV_USER)
                                {
                                    single.setUserType("Standard User");
                                }
                                else if (userlist[i].usri1_priv == NetworkAPI.USER_PRIV_ADMIN)
                                {
                                    single.setUserType("Admin User");
                                }
                            }
                        }

                        // The SID is the key that getChildList later looks up in the user map.
                        single.setUserSid(obj["SID"].ToString());
                        // Every user starts unmapped; getChildList overwrites the child id and
                        // label once the map is loaded.
                        single.setChildId("-1");
                        single.setChildUser("");
                        // Appends to the list the caller passed, which is not cleared first.
                        winuser.Add(single);
                    }
                }
            }
            catch(Exception)
            {
            }
        }
        private void startTimer()
        {
            // Create the timer
            updateTimer = new DispatcherTimer(DispatcherPriority.SystemIdle);
            // Each tick advances the dot animation shown beside the login button while a command
            // is running.
            updateTimer.Tick += new EventHandler(OnUpdateTimerTick);
            // Only fire the timer when the application is idle
            // You can also se this to a larger number to save more time
            updateTimer.Interval = TimeSpan.FromMilliseconds(1000);
            // Start the timer
            updateTimer.Start();
        }
        private void stopTimer()
        {
            if (updateTimer != null)
                updateTimer.Stop();
        }
        /// <summary>
        /// Cycles "." to ". ." to ". . ." and back to "." once per second. An empty label restarts
        /// at ".", and any other content is left unchanged.
        /// </summary>
        private void OnUpdateTimerTick(object sender, EventArgs e)
        {
            if (dotLabel.Content.ToString() == ".")
                dotLabel.Content = ". .";
            else if (dotLabel.Content.ToString() == ". .")
                dotLabel.Content = ". . .";
            else if (dotLabel.Content.ToString() == ". . .")
                dotLabel.Content = ".";
            else if (dotLabel.Content.ToString() == "")
                dotLabel.Content = ".";
        }
        /// <summary>
        /// These three workers run the initialize, authenticate and check-out commands off the UI
        /// thread. Each DoWork stores its reply in cResponse, and the matching completion handler
        /// reads it back on the UI thread.
        /// </summary>
        readonly BackgroundWorker worker = new BackgroundWorker();
        readonly BackgroundWorker initworker = new BackgroundWorker();
        readonly BackgroundWorker checkoutworker= new BackgroundWorker();
        AuthenticationCommand authenticationCommand = null;
        /// <summary>
        /// Shared by all three workers. Each worker is started either from a click or from the
        /// previous worker's completion handler, after that worker has written its reply.
        /// </summary>
        CommandResponse cResponse = null;
        InitializeCommand initCommand = null;
        CheckOutCommand checkOutCommand = null;
        /// <summary>
        /// Becomes true after the first successful initialize reply; from then on login_click
        /// builds the authentication command directly.
        /// </summary>
        bool initializeStatus = false;
        /// <summary>
        /// Filled by getWindowsUsersList and annotated by getChildList before being handed to the
        /// next page.
        /// </summary>
        List<WinUser> winUserList = new List<WinUser>();
        /// <summary>
        /// Keyed by child UUID. getChildList adds to it, and the user-map step looks up child names
        /// in it.
        /// </summary>
        Dictionary<string, ChildInfo> childList = new Dictionary<string, ChildInfo>();
        /// <summary>
        /// Handles the -u uninstall shortcut before building the UI. It then wires the three
        /// workers, loads the logo, and picks the layout from the device registration state in the
        /// registry.
        /// </summary>
        public Login()
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " login() at " + lastActivityTime.ToString() + Environment.NewLine);
            string[] stArgs = Environment.GetCommandLineArgs();
            if (stArgs.Length >= 2)
            {
                if (stArgs.ElementAt(1).Equals("-u"))
                {
                    // uninstall started, check whether password protection is enabled or not
                    GetUninstallAuthStatusCommand getUninstallAuthStatusCommand = new GetUninstallAuthStatusCommand();
                    // Runs synchronously on the UI thread while the page is still being
                    // constructed.
                    CommandResponse status = getUninstallAuthStatusCommand.execute();
                    if (status.getStatus() == (int)ResponseStatus.COMMAND_SUCCESS)
                    {
                        // Only a PASSED status takes the shortcut: check out, kill the notifier
                        // processes and exit with code 0 without showing the page. Any other reply
                        // falls through to a normal login, where -u later marks the authentication
                        // as an uninstall.
                        if (status.getArgumentForIndex("Status") == "PASSED")
                        {
                            checkOutCommand = new CheckOutCommand();
                            checkOutCommand.execute();

                            Process[] pname = Process.GetProcessesByName("GalberaNotifier");
                            foreach (Process pr in pname)
                                pr.Kill();
                            
                            // Shutdown is requested before InitializeComponent, and the return
                            // keeps the rest of the constructor from touching controls that were
                            // never created.
                            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                            Application.Current.Shutdown(0);
                            return;
                        }
                    }
                }
            }
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " before in" + Environment.NewLine);
            // Controls exist only after this call, so every control access has to stay below it.
            InitializeComponent();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            initworker.DoWork += new DoWorkEventHandler(initworker_DoWork);
            initworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(initworker_RunWorkerCompleted);

            checkoutworker.DoWork += new DoWorkEventHandler(checkoutworker_DoWork);
            checkoutworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(checkoutworker_RunWorkerCompleted);
            // Puts keyboard focus in the email box so the user can type at once.
            System.Windows.Input.FocusManager.SetFocusedElement(this, UsernameBox);
            ImageSource imgsrc = null;
            // A missing or unreadable logo makes the app exit with code -1.
            try
            {
                string logoPath = AppDomain.CurrentDomain.BaseDirectory + "Images\\galbera-logo.png";
                imgsrc = new BitmapImage(new Uri(logoPath));
            }
            catch(Exception)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " new logo ex" + Environment.NewLine);
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                Application.Current.Shutdown(-1);
                return;
            }            
            valtedorLogo.Source = imgsrc;
            // The sign-up controls start visible and are hidden below only for a registered,
            // active device.
            createAccountLabel.Visibility = Visibility.Visible;
            Signupbutton.Visibility = Visibility.Visible;
            // The 32-bit registry view is tried first. The native path is read only when that key
            // is absent, so values from the two paths are never combined.
            RegistryKey myKey = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Galbera\\DeviceInfo");
            if (myKey !=null)
            {
                string[] regkeys = myKey.GetValueNames();
                // Registered means the value reads exactly "true"; a missing value counts as
                // unregistered.
                if (regkeys.Contains("DeviceRegistrationStatus"))
                {
                    string status = myKey.GetValue("DeviceRegistrationStatus").ToString();
                    if (status.Equals("true"))
                        settingsExists = true;
                else
                    settingsExists = false;
                }
                else
                    settingsExists = false;
                if (settingsExists)
                {
                    // A registered device whose inactive flag reads "true" is treated as
                    // unregistered; a missing flag leaves it registered.
                    if (regkeys.Contains("DeviceInActiveStatus"))
                    {
                        string status = myKey.GetValue("DeviceInActiveStatus").ToString();
                        if (status.Equals("true"))
                            settingsExists = false;
                        else
                            settingsExists = true;
                    }
                }
            }
            else
            {
                // Runs the same two checks as above against the native registry path.
                myKey = Registry.LocalMachine.OpenSubKey("Software\\Galbera\\DeviceInfo");
                if (myKey != null)
                {
                    string[] regkeys = myKey.GetValueNames();
                    if (regkeys.Contains("DeviceRegistrationStatus"))
                    {
                        string status = myKey.GetValue("DeviceRegistrationStatus").ToString();
                        if (status.Equals("true"))
                            settingsExists = true;
                        else
                            settingsExists = false;
                    }
                    else
                        settingsExists = false;
                    if (settingsExists)
                    {
                        if (regkeys.Contains("DeviceInActiveStatus"))
                        {
                            string status = myKey.GetValue("DeviceInActiveStatus").ToString();
                            if (status.Equals("true"))
                                settingsExists = false;
                            else
                                settingsExists = true;
                        }
                    }
                }
                else
                {
                    // No key at either path means an unregistered device.
                    settingsExists = false;
                }
            }
            // On a registered device the sign-up controls disappear, and the logo and form shift
            // into the space they leave.
            if(settingsExists)
            {
                createAccountLabel.Visibility = Visibility.Hidden;
                Signupbutton.Visibility = Visibility.Hidden;
                valtedorLogo.Margin = new Thickness(291,110,0,0);
                UsernameBox.Margin = new Thickness(200,202,0,0);
                passwordBox.Margin = new Thickness(200,262,0,0);
                passwordTextBox.Margin = new Thickness(200,262,0,0);
                LoginButton.Margin = new Thickness(200,342,0,0);
                dotLabel.Margin = new Thickness(407,342,0,0);
                Login_failure_message_box.Margin = new Thickness(200,402,0,0);
            }
            if (stArgs.Length >= 2)
            {
                // A first argument of -i shows the sign-up controls again, even on a registered
                // device, without undoing the shifted margins.
                if (stArgs.ElementAt(1).Equals("-i"))
                {
                    createAccountLabel.Visibility = Visibility.Visible;
                    Signupbutton.Visibility = Visibility.Visible;
                }
            }
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " end of login()" + Environment.NewLine);
        }
        /// <summary>
        /// Reshows the login page with an error message. The settingsExists layout is not
        /// applied.
        /// </summary>
        public Login(string error)
        {
            InitializeComponent();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            initworker.DoWork += new DoWorkEventHandler(initworker_DoWork);
            initworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(initworker_RunWorkerCompleted);
            checkoutworker.DoWork += new DoWorkEventHandler(checkoutworker_DoWork);
            checkoutworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(checkoutworker_RunWorkerCompleted);

            string logoPath = AppDomain.CurrentDomain.BaseDirectory + "Images\\galbera-logo.png";
            // Unlike in the first constructor, a failure to load the logo here is not caught, so
            // the exception reaches whoever creates the page.
            ImageSource imgsrc = new BitmapImage(new Uri(logoPath));
            valtedorLogo.Source = imgsrc;
            Login_failure_message_box.Content = error;
            LoginButton.Content = "LOGIN";
            // A new page has no timer yet, so the null check in stopTimer makes this a no-op. The
            // button is then shown reset next to the error.
            stopTimer();
            dotLabel.Visibility = Visibility.Hidden;
            LoginButton.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Clears the box only while it still holds the placeholder, then switches to the dark
        /// typing colours.
        /// </summary>
        private void usernamebox_Click(object sender, EventArgs e)
        {
            if (UsernameBox.Text.Contains("Email"))
                UsernameBox.Clear();
            UsernameBox.Foreground = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF191919"));
            UsernameBox.BorderBrush = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF525252"));
        }
        /// <summary>
        /// Puts the placeholder back regardless of what was typed, in grey.
        /// </summary>
        private void usernamebox_leave(object sender, EventArgs e)
        {
            UsernameBox.Text = "Email";
            UsernameBox.Foreground = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF525252"));
            UsernameBox.BorderBrush =  (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFDDDDDD"));
        }
        /// <summary>
        /// Clears any typed password on every click.
        /// </summary>
        private void passwordbox_Click(object sender, EventArgs e)
        {
            passwordBox.Clear();
            passwordBox.Foreground = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF191919"));
            passwordBox.BorderBrush = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF525252"));
        }
        /// <summary>
        /// Strips leftover placeholder text that follows typed characters. Typing "a@b" in front of
        /// "Email" gives "a@bEmail", which becomes "a@b" with the caret at the end. Text after the
        /// placeholder is dropped too. When the text starts with "Email", before returns "" and the
        /// text is kept unchanged.
        /// </summary>
        private void userNameTextChange(object sender, EventArgs e)
        {
            string before = "";
            System.Windows.Controls.TextBox temp = (System.Windows.Controls.TextBox)sender;
            if (temp.Text.Contains("Email"))
            {
                before = this.before(temp.Text.ToString(), ("Email"));
                if (!before.Equals(""))
                {
                    temp.Text = before;
                    temp.CaretIndex = before.Length;
                }
            }
            UsernameBox.Foreground = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF191919"));
            UsernameBox.BorderBrush = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF525252"));

        }
        /// <summary>
        /// Clears the placeholder and detaches itself, so only the first focus does this. While no
        /// password has been entered, the password overlay is shown over the password box, placed
        /// lower on a registered device.
        /// </summary>
        public void UserNameBox_GotFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox temp = (System.Windows.Controls.TextBox)sender;
            if (temp.Text.Contains("Email"))
                temp.Text = string.Empty;
            temp.GotFocus -= UserNameBox_GotFocus;
            if(passwordBox.Password=="")
            {
                passwordTextBox.Visibility = Visibility.Visible;
                passwordTextBox.IsEnabled = true;
                if (settingsExists)
                {
                    passwordTextBox.Margin = new Thickness(200, 292, 0, 0);
                    passwordBox.Margin = new Thickness(200, 292, 0, 0);
                }
                else
                {
                    passwordTextBox.Margin = new Thickness(200, 212, 0, 0);
                    passwordBox.Margin = new Thickness(200, 212, 0, 0);
                }
            }
        }
        /// <summary>
        /// An empty box gets the placeholder and grey colours back. The password overlay is hidden
        /// and moved to a zero margin.
        /// </summary>
        public void UserNameBox_LostFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox temp = (System.Windows.Controls.TextBox)sender;
            if (temp.Text == "")
            {
                temp.Text = "Email";
                UsernameBox.Foreground = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FF525252"));
                UsernameBox.BorderBrush = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#FFDDDDDD"));
            }
            temp.GotFocus -= UserNameBox_LostFocus;
            passwordTextBox.Visibility = Visibility.Hidden;
            passwordTextBox.IsEnabled = false;
            passwordTextBox.Margin = new Thickness(0, 0, 0,0);
        }
        /// <summary>
        /// The first focus clears the password box and detaches this handler, so later focuses keep
        /// the typed password.
        /// </summary>
        public void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox temp = (PasswordBox)sender;
            temp.Password = string.Empty;
            temp.PasswordChar = '*';
            temp.GotFocus -= PasswordBox_GotFocus;
            passwordTextBox.Visibility = Visibility.Hidden;
            passwordTextBox.IsEnabled = false;
            passwordTextBox.Margin = new Thickness(0,0,0,0);       
        }
        /// <summary>
        /// Hides the overlay on the first password change only, because the handler detaches
        /// itself.
        /// </summary>
        private void passwordbox_passwordchanged(object sender,RoutedEventArgs e)
        {
            passwordTextBox.Visibility = Visibility.Hidden;
            passwordBox.PasswordChanged -= passwordbox_passwordchanged;
        }
        /// <summary>
        /// With an empty password the overlay returns at the password box's current margin so that
        /// it covers the box; otherwise the overlay stays hidden.
        /// </summary>
        public void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox temp = (PasswordBox)sender;
            
            if (temp.Password == "")
            {
                passwordTextBox.Visibility = Visibility.Visible;
                passwordTextBox.IsEnabled = true;
                passwordTextBox.Margin = passwordBox.Margin;
            }
            else
            {
                passwordTextBox.Visibility = Visibility.Hidden;
                passwordTextBox.IsEnabled = false;
                passwordTextBox.Margin = new Thickness(0, 0, 0, 0);
            }
            temp.GotFocus -= PasswordBox_LostFocus;
        }
        /// <summary>
        /// Runs the check-out command on the worker thread. checkOutCommand must be assigned before
        /// RunWorkerAsync, as worker_RunWorkerCompleted does.
        /// </summary>
        private void checkoutworker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkout command start" + Environment.NewLine);
            cResponse = checkOutCommand.execute();
        }

        /// <summary>
        /// Exits with code 0 whatever the check-out returned; neither cResponse nor e is inspected
        /// here.
        /// </summary>
        private void checkoutworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkout command ends" + Environment.NewLine);
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            Application.Current.Shutdown(0);
        }

        /// <summary>
        /// initCommand is created in login_click just before this worker starts.
        /// </summary>
        private void initworker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init command start" + Environment.NewLine);
            cResponse = initCommand.execute();
        }
        /// <summary>
        /// Runs on the UI thread. A null reply, a non-success status or an exception resets the
        /// form. On success it records initializeStatus and starts authentication with the same
        /// arguments login_click would set.
        /// </summary>
        private void initworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init command end" + Environment.NewLine);
                // A null reply clears both fields and re-enables the button so the user can try
                // again.
                if (cResponse == null)
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init response null" + Environment.NewLine);
                    Login_failure_message_box.Content = "Communication failure..Try Again.!";
                    LoginButton.Content = "LOGIN";
                    stopTimer();
                    dotLabel.Visibility = Visibility.Hidden;
                    UsernameBox.Text = "";
                    passwordBox.Password = "";
                    LoginButton.IsEnabled = true;
                    return;
                }
                if (cResponse.getStatus() == (int)ResponseStatus.COMMAND_SUCCESS)
                {
                    initializeStatus = true;

                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init success" + Environment.NewLine);
                    authenticationCommand = new AuthenticationCommand();
                    authenticationCommand.setArgument("UserName", UsernameBox.Text);
                    authenticationCommand.setArgument("Password", passwordBox.Password);
                    // The drive serial is sent with its spaces and dots removed: " AB 12.3"
                    // becomes "AB123". An empty serial sends an empty S2.
                    string serialnum = getHDDSerial();
                    int length = serialnum.Length;
                    string result = string.Empty;
                    for (int i = 0; i < length; i++)
                    {
                        if (serialnum.ElementAt(i) == ' ' || serialnum.ElementAt(i) == '.')
                        {

                        }
                        else
                            result = result + serialnum.ElementAt(i);
                    }
                    authenticationCommand.setArgument("S2", result);
                    authenticationCommand.setArgument("S3", "");
                    authenticationCommand.setArgument("Command", "0");
                    string[] stArgs = Environment.GetCommandLineArgs();
                    // Defaults to "0" so that runs without arguments still send the field; only a
                    // first argument of -u changes it to "1".
                    authenticationCommand.setArgument("Uninstall", "0");
                    if (stArgs.Length >= 2)
                    {
                        if (stArgs.ElementAt(1).Equals("-u"))
                        {
                            authenticationCommand.setArgument("Uninstall", "1");
                        }
                        else
                        {
                            authenticationCommand.setArgument("Uninstall", "0");
                        }
                    }
                    // A busy worker means an authentication is already running. In that case this
                    // code only writes a log line and leaves the button as it is.
                    if (!worker.IsBusy)
                    {
                        LoginButton.IsEnabled = false;
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker not busy" + Environment.NewLine);
                        worker.RunWorkerAsync();
                    }
                    else
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker busy " + Environment.NewLine);
                }
                else
                {
                    // The failure text shown to the user is the reply's Status argument.
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth failed with " + cResponse.getArgumentForIndex("Status") + Environment.NewLine);
                    Login_failure_message_box.Content = cResponse.getArgumentForIndex("Status");
                    LoginButton.Content = "LOGIN";
                    stopTimer();
                    dotLabel.Visibility = Visibility.Hidden;
                    UsernameBox.Text = "";
                    passwordBox.Password = "";
                    LoginButton.IsEnabled = true;
                }
            }
            catch (Exception ex1)
            {
                // Unlike the other failure paths, this one keeps the typed email and password.
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init failed ex " + ex1.Message + Environment.NewLine);
                Login_failure_message_box.Content = "Initialization failed..Try Again.!";
                LoginButton.Content = "LOGIN";
                stopTimer();
                dotLabel.Visibility = Visibility.Hidden;
                LoginButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// Fetches the child profiles and the SID-to-child map through two commands and fills
        /// childList. It then gives each entry in winUserList a child id, a display label, a
        /// running index and a cleared app-blocker flag.
        /// </summary>
        public void getChildList(ref Dictionary<string, ChildInfo> childList)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getChildList()" + Environment.NewLine);
            ChildListCommand command = new ChildListCommand();
            CommandResponse response = command.execute();
            // Records end with ';' and their fields are separated by '::'. For example,
            // "u1::Ann::9::5::pic;" yields UUID u1, name Ann, age 9, filter code 5 and thumbnail
            // pic.
            string childIdList = response.getArgumentForIndex("ChildList");
            Dictionary<string, string> usersMap = new Dictionary<string, string>();
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " childlist string " + System.Environment.NewLine +childIdList+System.Environment.NewLine);
            string liststr = childIdList;
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getChildList() " + liststr + System.Environment.NewLine);
            try
            {
                // The literal EMPTY means no children. A last record without a trailing ';' reads
                // as empty through before and is skipped as nameless; after then returns "", which
                // ends the loop.
                while ((liststr.Length != 0 && !liststr.Equals("EMPTY")))
                {
                    ChildInfo child = new ChildInfo();
                    string record = before(liststr, ";");
                    child.setUUID(before(record, "::"));
                    record = after(record, "::");
                    child.setName(before(record, "::"));
                    record = after(record, "::");
                    child.setAge(before(record, "::"));
                    record = after(record, "::");
                    string filterCode = before(record, "::");
                    record = after(record, "::");
                    // The thumbnail takes the whole remainder of the record, so any further '::'
                    // stays inside it.
                    child.setThumbnail(record);
                    // Records with an empty name are logged and skipped.
                    if (child.getName().Length != 0)
                    {
                        string filterLevel = "Custom";
                        // Codes 4 to 8 map to named filter levels. Any other code falls back to
                        // "Custom".
                        if (filterCode.Equals("4")) filterLevel = "Monitor";
                        else if (filterCode.Equals("5")) filterLevel = "Strict";
                        else if (filterCode.Equals("6")) filterLevel = "Moderate";
                        else if (filterCode.Equals("7")) filterLevel = "Mature";
                        else if (filterCode.Equals("8")) filterLevel = "Custom";
                        child.setFilterLevel(filterLevel);
                        // A repeated UUID makes Add throw. The catch below then ends parsing and
                        // keeps the children added so far.
                        childList.Add(child.getUUID(), child);
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist adding id & name " + child.getUUID() + " " + child.getName() + System.Environment.NewLine);
                    }
                    else
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist childname empty " + System.Environment.NewLine);
                    liststr = after(liststr, ";");
                }
            }
            catch (Exception ex1)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist ex " + ex1.Message + System.Environment.NewLine);
            }
            GetSysElranexUserMapCommand getSysElranexUserMapCommand = new GetSysElranexUserMapCommand();
            response = getSysElranexUserMapCommand.execute();
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get usermap" + Environment.NewLine);
            liststr = response.getArgumentForIndex("UserMap");
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get usermap response string " + Environment.NewLine + liststr + Environment.NewLine);
            string entry;
            int disableflag = 0;
            // This marker anywhere in the map gives every user the no-filtering label, and the
            // rest of the string is not parsed.
            if (liststr.Contains("#Disabled#"))
            {
                disableflag = 1; // This setting over rides all other settings.
            }
            else
            {
                // Entries look like "sidA,c7;": the part before the comma is the SID key and the
                // part after it is the child id. Each entry needs a trailing ';' to be read. A
                // repeated SID makes Add throw, and that exception leaves this method.
                while (liststr.Length != 0 && liststr.Contains(";"))
                {
                    entry = this.before(liststr, ";");
                    string cId = this.after(entry, ",");
                    string sid = this.before(entry, ",");
                    usersMap.Add(sid, cId);
                    liststr = this.after(liststr, ";");
                }
            }
            int index = 0;
            // Each user gets the next index, counting from 0 in list order, whatever mapping it
            // receives.
            for (int i = 0; i < winUserList.Count; i++)
            {
                if (disableflag == 1)
                {
                    winUserList.ElementAt(i).setChildId("0");
                    winUserList.ElementAt(i).setChildUser(" DISABLE WEB FILTERING");
                }
                else
                {
                    try
                    {
                        string chldId = "0";
                        // An unmapped SID gets child id "0", which is shown as the no-filtering
                        // label.
                        if (usersMap.ContainsKey(winUserList.ElementAt(i).getUserSid()))
                            chldId = usersMap[winUserList.ElementAt(i).getUserSid()];
                        else
                            chldId = "0";
                        winUserList.ElementAt(i).setChildId(chldId);
                        if (chldId.Equals("0"))
                            winUserList.ElementAt(i).setChildUser(" DISABLE WEB FILTERING");
                        else
                            winUserList.ElementAt(i).setChildUser(childList[chldId].getName());
                    }
                    catch (System.Collections.Generic.KeyNotFoundException)
                    {
                        //"Key is not present in dictionary"
                        winUserList.ElementAt(i).setChildId("0");
                        winUserList.ElementAt(i).setChildUser(" DISABLE WEB FILTERING");
                    }
                }
                winUserList.ElementAt(i).setIndex(index);
                winUserList.ElementAt(i).setAppBlockerStatus(false);
                index++;
            }
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " winuserlist updated" + Environment.NewLine);
        }
        /// <summary>
        /// Runs the authentication command that login_click or initworker_RunWorkerCompleted built
        /// on the UI thread.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker starts" + Environment.NewLine);
            cResponse = authenticationCommand.execute();
        }
        /// <summary>
        /// Routes a successful login by the first argument: -u uninstalls, any other argument goes
        /// straight to user selection, and no argument goes through the Windows user scan and the
        /// registration check. Failures and exceptions, including any thrown by getChildList or by
        /// navigation, reset the form and clear both fields.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker completed" + Environment.NewLine);
            string[] stArgs = Environment.GetCommandLineArgs();
            try
            {
                if (cResponse == null)
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth response null" + Environment.NewLine);
                    Login_failure_message_box.Content = "Communication failure..Try Again.!";
                    LoginButton.Content = "LOGIN";
                    stopTimer();
                    dotLabel.Visibility = Visibility.Hidden;
                    UsernameBox.Text = "";
                    passwordBox.Password = "";
                    LoginButton.IsEnabled = true;
                    return;
                }
                if (cResponse.getStatus() == (int)ResponseStatus.COMMAND_SUCCESS)
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth response not null" + Environment.NewLine);
                    if (stArgs.Length >= 2)
                    {
                        if (stArgs.ElementAt(1).Equals("-u"))
                        {
                            // Kills the notifier processes before check-out; the app then exits
                            // when checkoutworker completes.
                            Process[] pname = Process.GetProcessesByName("GalberaNotifier");
                            foreach (Process pr in pname)
                            {
                                pr.Kill();
                            }
                            if (!checkoutworker.IsBusy)
                            {
                                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkout worker not busy" + Environment.NewLine);
                                checkOutCommand = new CheckOutCommand();
                                checkoutworker.RunWorkerAsync();
                            }
                            else
                            {
                                // If a check-out is already running, the app exits at once without
                                // waiting for it.
                                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkout worker busy so closing client without checkout" + Environment.NewLine);
                                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                                Application.Current.Shutdown(0);
                            }
                        }
                        else
                        {
                            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth success args 2 and not -u" + Environment.NewLine);
                            // This branch doesn't call getWindowsUsersList, so winUserList is
                            // passed on with whatever it already holds.
                            getChildList(ref childList);
                            this.NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
                        }
                    }
                    else
                    {
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth success args<2" + Environment.NewLine);
                        // The scan runs only on this path and before the registry check, so device
                        // setup receives the local users as well.
                        getWindowsUsersList(ref winUserList);
                        bool isdevregistered = false;
                        // Repeats the constructor's registration test: the 32-bit view first, and
                        // the native path only when that key is absent.
                        RegistryKey regkey = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Galbera\\DeviceInfo");
                        if (regkey == null)
                        {
                            regkey = Registry.LocalMachine.OpenSubKey("Software\\Galbera\\DeviceInfo");
                        }
                        if (regkey != null)
                        {
                            if (regkey.GetValue("DeviceRegistrationStatus") != null)
                            {
                                string status = regkey.GetValue("DeviceRegistrationStatus").ToString();
                                if (status == "true")
                                    isdevregistered = true;
                                else
                                    isdevregistered = false;
                                if (isdevregistered)
                                {
                                    // The null-conditional makes a missing inactive flag count as
                                    // active, which keeps the device registered.
                                    string devstatus = regkey.GetValue("DeviceInActiveStatus")?.ToString();
                                    if (devstatus == "true")
                                        isdevregistered = false;
                                    else
                                        isdevregistered = true;
                                }
                            }
                            else
                                isdevregistered = false;
                        }
                        else
                            isdevregistered = false;
                        // Only a registered, active device loads child profiles; device setup
                        // receives childList as it currently stands.
                        if (isdevregistered)
                        {
                            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Device registered" + Environment.NewLine);
                            getChildList(ref childList);
                            this.NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
                        }
                        else
                        {
                            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Device not registered" + Environment.NewLine);
                            this.NavigationService.Navigate(new DeviceSetup(winUserList, childList, lastActivityTime));
                        }
                    }
                }
                else
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth failed with " + cResponse.getArgumentForIndex("Status") + Environment.NewLine);
                    // The Status argument of the reply becomes the message shown to the user.
                    Login_failure_message_box.Content = cResponse.getArgumentForIndex("Status");
                    LoginButton.Content = "LOGIN";
                    stopTimer();
                    dotLabel.Visibility = Visibility.Hidden;
                    UsernameBox.Text = "";
                    passwordBox.Password = "";
                    LoginButton.IsEnabled = true;
                }
            }
            catch (Exception ex1)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ex in worker " + ex1.Message + Environment.NewLine);
                Login_failure_message_box.Content = "Communication failure..Try Again.!";
                LoginButton.Content = "LOGIN";
                stopTimer();
                dotLabel.Visibility = Visibility.Hidden;
                UsernameBox.Text = "";
                passwordBox.Password = "";
                LoginButton.IsEnabled = true;
            }

        }

        /// <summary>
        /// Fires when login_loaded checks the hidden checkbox, which defers navigation until the
        /// page is loaded. The first argument has the form "GalberaUptodate:version::..." or
        /// "Update:version::type::links::info".
        /// </summary>
        private void updateArgumentsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Reads the first argument without checking the argument count; login_loaded checks
            // the box only when that argument exists.
            string[] stArgs = Environment.GetCommandLineArgs();
            // For the up-to-date form, only the text before the first '::' is passed on, as the
            // version, to the up-to-date page.
            if (stArgs.ElementAt(1).Contains("GalberaUptodate:"))
            {
                string temp = after(stArgs.ElementAt(1), "GalberaUptodate:");
                if (!temp.Equals(""))
                {
                    string version = before(temp, "::");
                    NavigationService.Navigate(new ValtedorUptodate(null, null, version, true, lastActivityTime));
                }
            }
            // This is not an else-if. An argument containing "GalberaUptodate:" also contains
            // "Update:", so both branches run and the second navigation wins.
            if (stArgs.ElementAt(1).Contains("Update:"))
            {
                // Contains compares case-sensitively, so this branch needs the exact text
                // "Update:" somewhere in the argument.
                string temp = after(stArgs.ElementAt(1), "Update:");
                if (!temp.Equals(""))
                {
                    // For example, "Update:1.0::2.0::a_x86,a_x64::Fixes::" gives current version
                    // 1.0, new version 2.0, the link list "a_x86,a_x64" and the info text Fixes.
                    string currentVersion = before(temp, "::");
                    temp = after(temp, "::");
                    string newVersion = before(temp, "::");
                    temp = after(temp, "::");
                    string downloadUrl = before(temp, "::");
                    bool is64Bit = Environment.Is64BitOperatingSystem;
                    string[] links = downloadUrl.Split(',');
                    // Takes the first link that names the OS bitness. If no link matches,
                    // downloadUrl keeps the whole comma-separated list.
                    foreach (string candidate in links)
                    {
                        if (is64Bit)
                        {
                            if (candidate.Contains("x64"))
                            {
                                downloadUrl = candidate;
                                break;
                            }
                        }
                        else
                        {
                            if (candidate.Contains("x86"))
                            {
                                downloadUrl = candidate;
                                break;
                            }
                        }
                    }
                    temp = after(temp, "::");
                    string versionInfo = before(temp, "::");
                    // The info field is read only when another '::' follows it. An argument ending
                    // in "a_x64::Fixes" leaves it empty, so the default text is used.
                    if (versionInfo.Equals(""))
                    {
                        versionInfo = "Bug Fixes";
                    }
                    NavigationService.Navigate(new NewUpdateAvailable(null, downloadUrl, newVersion, versionInfo, currentVersion));
                }
            }
        }

        /// <summary>
        /// Returns the WMI serial of the media object whose path names PHYSICALDRIVE0. It returns
        /// "" when there is no such object, when its serial is null, or when the query throws.
        /// </summary>
        private string getHDDSerial()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");                
                foreach (ManagementObject wmi_HD in searcher.Get())
                {
                    string tempse = wmi_HD.ToString();
                    if (tempse.Contains("PHYSICALDRIVE0"))
                    {
                        if (wmi_HD["SerialNumber"] != null)
                            return wmi_HD["SerialNumber"].ToString();
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return string.Empty;
        }
        /// <summary>
        /// Set by the constructor from the registry and used to place the password overlay on
        /// focus. The error constructor leaves it false.
        /// </summary>
        private bool settingsExists = false;
        /// <summary>
        /// Validates the input, then either starts initialization (until it has succeeded once) or
        /// builds and starts authentication directly. The untouched placeholder "Email" passes the
        /// empty check but fails the '@' check, so it gets the invalid-credentials message.
        /// </summary>
        private void login_click(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            LoginButton.Content = "Authenticating";
            dotLabel.Visibility = Visibility.Visible;
            startTimer();
            Login_failure_message_box.Content = "";
            Login_failure_message_box.Visibility = Visibility.Visible;
            // Both validation failures reset the form but leave the button enabled, since it has
            // not been disabled yet at this point.
            if (UsernameBox.Text.Equals("") || passwordBox.Password.Equals(""))
            {
                Login_failure_message_box.Content = "UserName or Password can't be Empty";
                LoginButton.Content = "LOGIN";
                stopTimer();
                dotLabel.Visibility = Visibility.Hidden;
                UsernameBox.Text = "";
                passwordBox.Password = "";
            }
            else if (!UsernameBox.Text.Contains("@"))
            {
                Login_failure_message_box.Content = "Invalid UserName or Password";
                LoginButton.Content = "LOGIN";
                stopTimer();
                dotLabel.Visibility = Visibility.Hidden;
                UsernameBox.Text = "";
                passwordBox.Password = "";
            }
            else
            {
                // The button stays disabled until a worker's completion handler re-enables it. If
                // initworker is already busy, the new initCommand replaces the field but this
                // click starts nothing.
                if (!initializeStatus)
                {
                    LoginButton.IsEnabled = false;
                    initCommand = new InitializeCommand();
                    if (!initworker.IsBusy)
                        initworker.RunWorkerAsync();
                }
                else
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init success" + Environment.NewLine);
                    // Builds the same arguments as initworker_RunWorkerCompleted, including the
                    // stripped drive serial and the Uninstall flag.
                    authenticationCommand = new AuthenticationCommand();
                    authenticationCommand.setArgument("UserName", UsernameBox.Text);
                    authenticationCommand.setArgument("Password", passwordBox.Password);
                    string serialnum = getHDDSerial();
                    int length = serialnum.Length;
                    string result = string.Empty;
                    for (int i = 0; i < length; i++)
                    {
                        if (serialnum.ElementAt(i) == ' ' || serialnum.ElementAt(i) == '.')
                        {

                        }
                        else
                            result = result + serialnum.ElementAt(i);
                    }
                    authenticationCommand.setArgument("S2", result);
                    authenticationCommand.setArgument("S3", "");
                    authenticationCommand.setArgument("Command", "0");
                    string[] stArgs = Environment.GetCommandLineArgs();
                    authenticationCommand.setArgument("Uninstall", "0");
                    if (stArgs.Length >= 2)
                    {
                        if (stArgs.ElementAt(1).Equals("-u"))
                        {
                            authenticationCommand.setArgument("Uninstall", "1");                            
                        }
                        else
                        {
                            authenticationCommand.setArgument("Uninstall", "0");
                        }
                    }
                    if (!worker.IsBusy)
                    {
                        LoginButton.IsEnabled = false;
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker not busy" + Environment.NewLine);
                        worker.RunWorkerAsync();
                    }
                    else
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker busy " + Environment.NewLine);
                }
            }
        }
        /// <summary>
        /// Opens the pricing page in the default browser through shell execution and shows the
        /// password overlay at the unregistered-layout position.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            passwordTextBox.Visibility = Visibility.Visible;
            passwordTextBox.Margin = new Thickness(200, 212, 0, 0);
            lastActivityTime = DateTime.Now;
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/pricing") { UseShellExecute = true });
        }

        /// <summary>
        /// Pressing Enter in the password box submits like the login button; login_click never
        /// reads its sender or event arguments, so passing nulls works.
        /// </summary>
        private void passwordKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key==System.Windows.Input.Key.Return)
            {
                login_click(null,null);
            }
        }

        /// <summary>
        /// Update arguments are handled through updateArgumentsCheckBox_Checked so that
        /// NavigationService is available. It is not available in the constructor.
        /// </summary>
        private void login_loaded(object sender, RoutedEventArgs e)
        {
            string[] stArgs = Environment.GetCommandLineArgs();
            if (stArgs.Length >= 2)
            {
                // Checking the hidden box fires updateArgumentsCheckBox_Checked, which performs
                // the navigation now that the page has loaded.
                if (stArgs.ElementAt(1).Contains("Update:") || stArgs.ElementAt(1).Contains("GalberaUptodate:"))
                {
                    updateArgumentsCheckBox.IsChecked = true;
                }
            }
        }
    }
}
