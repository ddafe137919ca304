/*
 * Runs the login page: it checks the typed credentials, runs an initialize command once and then
 * an authentication command on background workers, and on success moves to the next page. Before
 * moving on, it gathers the local Windows accounts and the child profiles, and matches them
 * through account SIDs. The first command-line argument after the executable changes the flow:
 * "-u" selects the uninstall path, "-login" logs in from the arguments, "-i" shows the sign-up
 * controls, and update markers open an update page once the page loads. Each worker's DoWork
 * writes the shared cResponse field, and its completion handler reads it on the UI thread, so the
 * workers run in the order initialize, authenticate, then check out. The static MigrateToPeregrine
 * method swaps one service install for another and relaunches the UI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Management;
using System.Security.Principal;
using System.DirectoryServices;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;

namespace TelroTor
{
    public partial class Login : Page
    {
        /// <summary>
        /// Set to DateTime.Now by a login attempt or the sign-up button, then handed to the next
        /// pages. At the constructor's first log line nothing has set it yet, so that log shows
        /// DateTime.MinValue.
        /// </summary>
        DateTime lastActivityTime;
        /// <summary>
        /// Returns the text before the first occurrence of pos, or "" when pos is absent;
        /// before("a,b;c", ";") gives "a,b". A separator at index 0 also gives "", so an empty
        /// result does not show whether pos was found.
        /// </summary>
        public String before(String input, String pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1)
                return "";
            else
                return input.Substring(0, index);
        }
        /// <summary>
        /// Returns the text after the first occurrence of pos, or "" when pos is absent;
        /// after("a,b;c", ",") gives "b;c". The parsing loops below stop on that "" result once no
        /// separator is left.
        /// </summary>
        public String after(String input, String pos)
        {
            int index= input.IndexOf(pos);
            if(index==-1)
                return "";
            else
                return input.Substring(index + pos.Length);
        }
        
        /// <summary>
        /// Clears winuser and refills it with one WinUser per eligible local account, typed by the
        /// privilege level from the NetUserEnum buffer. If any step throws, the catch block lists
        /// accounts through the WinNT directory provider instead, and every account found that way
        /// is typed "Admin User" with no child fields set.
        /// </summary>
        public void getWindowsUsersList(ref List<WinUser> winuser)
        {
            // A second log-in on this page reads the accounts anew instead of adding them again.
            winuser.Clear();
            try
            {
                // Get() runs the WMI query; the result is only walked in the foreach below, after
                // the native enumeration has finished.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_UserAccount");
                ManagementObjectCollection userAccounts = searcher.Get();

                // Set from the Administrator account's domain further down; nothing later in this
                // method reads it.
                string domainName = "";
                int entriesread;
                int totalentries;
                int resumeHandle = 0;
                IntPtr userListPtr;
                // Level 1 fills USER_INFO_1 records, and a preferred length of -1 asks for every
                // entry in one buffer, so resumeHandle is not used for more calls. The status code
                // is not checked; entriesread alone sizes the array below.
                NetworkAPI.NetUserEnum(null, 1,0 , out userListPtr, -1, out entriesread, out totalentries, out resumeHandle);
                // With zero entries the array is empty and the matching loop at the account filter
                // never runs, so no account gets a user type.
                NetworkAPI.USER_INFO_1[] userInfos = new NetworkAPI.USER_INFO_1[entriesread];

                if (entriesread > 0)
                {
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() entries " + entriesread.ToString()+ Environment.NewLine);
                    // Walks the native buffer as a packed array: each record is marshalled at
                    // entryPtr, and the pointer then moves by the managed size of USER_INFO_1.
                    IntPtr entryPtr = userListPtr;
                    for (int i = 0; i < entriesread; i++)
                    {
                        userInfos[i] = (NetworkAPI.USER_INFO_1)Marshal.PtrToStructure(entryPtr, typeof(NetworkAPI.USER_INFO_1));
                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + "getwindowsuserlist() " + userInfos[i].usri1_name.ToString()+Environment.NewLine);
                        entryPtr = IntPtr.Add(entryPtr, Marshal.SizeOf(typeof(NetworkAPI.USER_INFO_1)));
                    }
                    // Released only after every record has been read into userInfos, and only when
                    // the buffer held entries.
                    NetworkAPI.NetApiBufferFree(userListPtr);
                }
                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + "getwindowsuserlist() entries done" + Environment.NewLine);
                foreach (ManagementObject userAccount in userAccounts)
                {
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() name " + userAccount["Name"].ToString() + Environment.NewLine);
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() AccountType " + userAccount["AccountType"].ToString() + Environment.NewLine);
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() LocalAccount " + userAccount["LocalAccount"].ToString() + Environment.NewLine);
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() Disabled " + userAccount["Name"].ToString() + Environment.NewLine);
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getwindowsuserlist() domain " + userAccount["Domain"].ToString() + Environment.NewLine);
                    WinUser user = new WinUser();
                    // Skips accounts named "Administrator" or "HomeGroupUser$", any AccountType
                    // other than "512", non-local accounts and disabled ones. Boolean WMI values
                    // turn into "True"/"False" through ToString, which is why they are compared as
                    // strings.
                    if (!((userAccount["Name"].ToString() == "Administrator") || (userAccount["Name"].ToString() == "HomeGroupUser$") || (userAccount["AccountType"].ToString() != "512")
                     || (userAccount["LocalAccount"].ToString() == "False") || (userAccount["Disabled"].ToString() == "True")))
                    {
                        // Uses the display name when there is one; the plain account name is used
                        // only when FullName is an empty string.
                        if (userAccount["FullName"].Equals(""))
                            user.setUserName(userAccount["Name"].ToString());
                        else
                            user.setUserName(userAccount["FullName"].ToString());

                        // Linear match of each enumerated name against the WMI name; string.Equals
                        // on the boxed value is an exact, case-sensitive comparison.
                        for (int i = 0; i < entriesread; i++)
                        {

                            if (userInfos[i].usri1_name.Equals(userAccount["Name"]))
                            {
                                
                                // An account with no match in the enumeration keeps no user type.
                                if (userInfos[i].usri1_priv == NetworkAPI.USER_PRIV_GUEST)
                                {
                                    user.setUserType("Guest User");
                                }
                                else if (userInfos[i].usri1_priv == NetworkAPI.USER_PRIV_USER)
                                {
                                    user.setUserType("Standard User");
                                }
                                else if (userInfos[i].usri1_priv == NetworkAPI.USER_PRIV_ADMIN)
                                {
                                    user.setUserType("Admin User");
                                }


                            }
                        }

                        // The SID is the key that getChildList later looks up in the user map
                        // returned by the server.
                        user.setUserSid(userAccount["SID"].ToString());
                        // Placeholders: getChildList replaces the child id and child user of every
                        // list entry once the map is fetched.
                        user.setChildId("-1");
                        user.setChildUser("");
                        winuser.Add(user);

                    }
                    else if (userAccount["Name"].ToString() == "Administrator")
                        domainName = userAccount["Domain"].ToString();

                }

            }
            catch (Exception e)
            {
                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + "getwindowsuserlist() Exception " + e.Message + Environment.NewLine);
                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getWindowsUsersList()" + Environment.NewLine);
                // The fallback enumerates every child of the local machine's WinNT entry,
                // including non-user objects, which are filtered by schema class below.
                DirectoryEntry dirEntry = new DirectoryEntry("WinNT://" + Environment.MachineName);
                foreach (DirectoryEntry entry in dirEntry.Children)
                {
                    WinUser user = new WinUser();
                    if (entry.SchemaClassName == "User")
                    {

                        // Entries with the bit of value 2 set in UserFlags are left out; the
                        // others go on to SID lookup.
                        if (((int)entry.Properties["UserFlags"].Value & 2) != 2)
                        {
                            if (entry.Name.Length != 0)
                            {
                                // Translate resolves the bare account name to a SID; an exception
                                // here is raised inside the catch block, so it leaves this method
                                // and reaches the caller's own handler.
                                NTAccount account = new NTAccount(entry.Name.ToString());
                                SecurityIdentifier sid = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
                                String sidString = sid.ToString();
                                entry.NativeGuid.ToString();
                                // Every account from this path gets the same type, because the
                                // privilege level is not read here.
                                user.setUserType("Admin User");
                                user.setUserSid(sidString);
                                user.setUserName(entry.Name.ToString());
                                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + user.getUserName().ToString() + Environment.NewLine);
                                winuser.Add(user);
                            }

                        }

                    }

                }
            }


        }


        /// <summary>
        /// Drives the dot animation beside the login button; at SystemIdle priority its ticks run
        /// only when the dispatcher has nothing more urgent queued.
        /// </summary>
        private DispatcherTimer updateTimer;
        /// <summary>
        /// Each call builds a new timer and stores it in updateTimer, so stopTimer stops the one
        /// from the most recent call.
        /// </summary>
        private void startTimer()
        {
            updateTimer = new DispatcherTimer(DispatcherPriority.SystemIdle);
            updateTimer.Tick += OnUpdateTimerTick;
            updateTimer.Interval = TimeSpan.FromMilliseconds(500);
            updateTimer.Start();
        }
        private void stopTimer()
        {
            // A page built with the error constructor calls stopTimer before any timer exists, so
            // the null check keeps that call from failing.
            if (updateTimer != null)
                updateTimer.Stop();
        }
        /// <summary>
        /// Every 500 ms the label steps "." → ". ." → ". . ." → "." and so completes a cycle in 1.5
        /// s. Empty content restarts at ".", and any other text stays as it is.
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
        /// Runs the authentication command; its completion handler picks the next page or starts
        /// the checkout worker.
        /// </summary>
        BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Runs the initialize command; on success its completion handler builds the authentication
        /// command and starts worker.
        /// </summary>
        BackgroundWorker initworker = new BackgroundWorker();
        /// <summary>
        /// Runs the checkout command on the uninstall path; its completion handler always shuts the
        /// application down.
        /// </summary>
        BackgroundWorker checkoutworker = new BackgroundWorker();

        /// <summary>
        /// Built on the UI thread before worker starts, because worker_DoWork only calls execute on
        /// it.
        /// </summary>
        AuthenticationCommand authenticationCommand = null;
        /// <summary>
        /// Shared result slot: each DoWork handler overwrites it, and the matching completion
        /// handler reads it. Two workers running at the same time would overwrite each other's
        /// result.
        /// </summary>
        CommandResponse cResponse = null;
        InitializeCommand initCommand = null;
        CheckOutCommand checkOutCommand = null;
        /// <summary>
        /// Becomes true after the first successful initialize; later login clicks skip straight to
        /// authentication.
        /// </summary>
        Boolean initializeStatus = false;
        /// <summary>
        /// Filled by getWindowsUsersList, given child ids and names by getChildList, then passed to
        /// the next page.
        /// </summary>
        List<WinUser> winUserList = new List<WinUser>();
        /// <summary>
        /// Child profiles keyed by UUID; getChildList uses it to turn mapped child ids into names.
        /// </summary>
        Dictionary<string, ChildInfo> childList = new Dictionary<string, ChildInfo>();
        /// <summary>
        /// True only when the registry value DeviceRegistrationStatus is exactly "true". It moves
        /// the controls into the registered layout and picks the password overlay position in
        /// UserNameBox_GotFocus.
        /// </summary>
        Boolean settingsExists = false;

	/// <summary>
	/// The main constructor can end the process before any UI is built: with "-u" and a PASSED
	/// uninstall status it checks out, kills the named processes and shuts down. Otherwise it
	/// builds the page, applies the registry-driven layout and acts on the command-line arguments.
	/// </summary>
	public Login()
        {
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " login() at " + lastActivityTime.ToString() + Environment.NewLine);
            string[] commandLinecheck = Environment.GetCommandLineArgs();
            // GetCommandLineArgs puts the executable path at index 0, so the first real argument
            // is index 1, and Length >= 2 guards that read.
            if (commandLinecheck.Length >=2 && commandLinecheck.ElementAt(1).Equals("-u")) {
                var getUninstallCommand = new GetUninstallAuthStatusCommand();
                var response = getUninstallCommand.execute();
                if (response.getStatus() == (int)ResponseStatus.COMMAND_SUCCESS)
                {
                    if (response.getArgumentForIndex("Status") == "PASSED")
                    {
                        var checkOutCommand = new CheckOutCommand();
                        checkOutCommand.execute();
                        // GetProcessesByName matches the process name without its ".exe"
                        // extension; every match is killed.
                        Process[] notifiers = System.Diagnostics.Process.GetProcessesByName("SynoTec");
                        foreach (var notifier in notifiers)
                        {
                            notifier.Kill();
                        }
                        Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                        // Returning right away skips InitializeComponent, so no control is touched
                        // on this path.
                        Application.Current.Shutdown();
                        return;
                    }

                }
            }

            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " before in" + Environment.NewLine);
            // Must run before any named control such as UsernameBox or valtedorLogo is used below.
            InitializeComponent();
            // The handlers are attached once per page instance; the error constructor attaches its
            // own, because the two constructors do not chain.
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            initworker.DoWork += new DoWorkEventHandler(initworker_DoWork);
            initworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(initworker_RunWorkerCompleted);
            checkoutworker.DoWork += new DoWorkEventHandler(checkoutworker_DoWork);
            checkoutworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(checkoutworker_RunWorkerCompleted);

            // Puts initial keyboard focus on the username box.
            FocusManager.SetFocusedElement(this, UsernameBox);

            ImageSource logoImage;
            try
            {
                // The logo path is built from the application base folder, so it does not depend
                // on the working directory.
                string sourceName = AppDomain.CurrentDomain.BaseDirectory + "Images\\logo1.png";
                logoImage = new BitmapImage(new Uri(sourceName));
            }
            catch (Exception e)
            {
                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " new logo ex" + Environment.NewLine);
                // A missing or unreadable logo ends the process with exit code -1 and skips the
                // rest of the constructor.
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                Application.Current.Shutdown(-1);
                return;
            }

            valtedorLogo.Source = logoImage;
            // Sign-up controls start visible and are hidden below only for a registered device.
            createAccountLabel.Visibility = Visibility.Visible;
            Signupbutton.Visibility = Visibility.Visible;
            haveValtedorAccountLabel.Visibility = Visibility.Visible;
            RegistryKey key32=null,key=null;

            // The 32-bit registry view is tried first. The native path is read only when that key
            // is missing, so a 32-bit key without the value gives false without checking the
            // native key.
            key32 = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Valtedor\\DeviceInfo");
	if (key32 != null)
            {
                string[] values = key32.GetValueNames();

                if (values.Contains("DeviceRegistrationStatus"))
                {
                    String registrationStatus = key32.GetValue("DeviceRegistrationStatus").ToString();
                    // Only the exact, case-sensitive text "true" counts; "True" or any other value
                    // leaves settingsExists false.
                    if (registrationStatus.Equals("true")) settingsExists = true;
		    else settingsExists = false;
                }
                else
                    settingsExists = false;
            }
            else
            {
			key = Registry.LocalMachine.OpenSubKey("Software\\Valtedor\\DeviceInfo");
	                if (key != null)
        	        {
                		string[] values = key.GetValueNames();
	                	if (values.Contains("DeviceRegistrationStatus"))
                		{
                    		String registrationStatus = key.GetValue("DeviceRegistrationStatus").ToString();
                    		if (registrationStatus.Equals("true"))
                        	settingsExists = true;
			else settingsExists = false;
                		}
                		else
                    			settingsExists = false;
            		}
            		else
            		{
                		settingsExists = false;
			}
	    }

            // For a registered device the sign-up controls are hidden, and the logo, label,
            // fields, button and dots are moved down to fill the space. The password overlay
            // position chosen in UserNameBox_GotFocus matches these margins.
            if (settingsExists)
            {
                createAccountLabel.Visibility = Visibility.Hidden;
                Signupbutton.Visibility = Visibility.Hidden;
                valtedorLogo.Margin = new Thickness(332, 80, 0, 0);
                haveValtedorAccountLabel.Margin = new Thickness(249, 125, 0, 0);
                UsernameBox.Margin = new Thickness(200, 232, 0, 0);
                passwordBox.Margin = new Thickness(200, 292, 0, 0);
                passwordTextBox.Margin = new Thickness(200, 292, 0, 0);
                LoginButton.Margin = new Thickness(200, 372, 0, 0);
                dotLabel.Margin = new Thickness(407, 372, 0, 0);

            }
            
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " end of login()" + Environment.NewLine);
            // The "-login", "-i" and "-u" checks are separate ifs compared by equality, so for any
            // one args[1] at most one of them matches.
            string[] commandLine = Environment.GetCommandLineArgs();
            if (commandLine.Length >= 2)
            {
                if (commandLine[1] == "-login")
                {
                    // Take(3) logs only indices 0 to 2, so the encrypted password at index 3 is
                    // kept out of the log.
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " args" + String.Join( " ", commandLine.Take(3)) + Environment.NewLine);
                    // Drops the first two characters of each argument; "-login" therefore needs at
                    // least four arguments, and a missing one throws here.
                    UsernameBox.Text = commandLine[2].Substring(2);
                    // The password argument arrives encrypted and is decrypted straight into the
                    // password box, which login_click then reads.
                    passwordBox.Password = AESCrypto.Decrypt(commandLine[3].Substring(2));
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auto login" + Environment.NewLine);
                    // Runs the same path as pressing the login button, from inside the
                    // constructor, after the fields are filled.
                    this.Dispatcher.Invoke(DispatcherPriority.Input, () =>
                    {
                        login_click(null, null);
                    });
                }
                if (commandLine.ElementAt(1).Equals("-i"))
                {
                    // "-i" shows the sign-up controls again, even if the registered-device layout
                    // hid them above.
                    createAccountLabel.Visibility = Visibility.Visible;
                    Signupbutton.Visibility = Visibility.Visible;
                    haveValtedorAccountLabel.Visibility = Visibility.Visible;

                }
                if (commandLine.ElementAt(1).Equals("-u"))
                {

                    haveValtedorAccountLabel.Visibility = Visibility.Visible;
                    // On the uninstall path the same login form is kept and only the heading text
                    // changes; the "Uninstall" argument of the authentication command carries the
                    // rest.
                    haveValtedorAccountLabel.Content = "Login to UnInstall";
                }

            }
        }

        /// <summary>
        /// Page shown again with an error message. A missing logo file throws, unlike in the main
        /// constructor.
        /// </summary>
        public Login(String error)
        {
            // This constructor reads neither the registry nor the command line, so settingsExists
            // stays false and the default layout is used.
            InitializeComponent();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            initworker.DoWork += new DoWorkEventHandler(initworker_DoWork);
            initworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(initworker_RunWorkerCompleted);
            checkoutworker.DoWork += new DoWorkEventHandler(checkoutworker_DoWork);
            checkoutworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(checkoutworker_RunWorkerCompleted);

            String sourceName = AppDomain.CurrentDomain.BaseDirectory + "Images\\valtedor_new_logo.png";
            ImageSource img = new BitmapImage(new Uri(sourceName));
            valtedorLogo.Source = img;
            Login_failure_message_box.Content = error;
            LoginButton.Content = "LOGIN";
            // updateTimer is still null in a new instance, so this call does nothing; the visible
            // state is reset by the lines around it.
            stopTimer();
            dotLabel.Visibility = Visibility.Hidden;
            LoginButton.Visibility = Visibility.Visible;
        }
    
        
        /// <summary>
        /// Clears the box only while it still shows the placeholder, then switches to the darker
        /// text colour used for typed input.
        /// </summary>
        private void usernamebox_Click(object sender, System.EventArgs e)
        {
            if (this.UsernameBox.Text.Contains("Email / Username"))
                this.UsernameBox.Clear();
            this.UsernameBox.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF222222");
        }
        private void usernamebox_leave(object sender, System.EventArgs e)
        {
            // Puts the placeholder back and greys the text every time it runs, whatever the box
            // held.
            this.UsernameBox.Text = "Email / Username";
            this.UsernameBox.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF555555");
        }

        private void passwordbox_Click(object sender, System.EventArgs e)
        {
            this.passwordBox.Clear();

        }
        /// <summary>
        /// Keeps typed text that landed before the placeholder: "aEmail / Username" becomes "a",
        /// with the caret at 1. Text typed after the placeholder makes before() return "", so the
        /// box is left as it is.
        /// </summary>
        private void userNameTextChange(Object sender, System.EventArgs e)
        {
            String before = "";

            TextBox obj = (TextBox)sender;
            if (obj.Text.Contains("Email / Username"))
            {
                before = this.before(obj.Text.ToString(), "Email / Username");
                if (!before.Equals(""))
                {
                    obj.Text = before;
                    obj.CaretIndex = before.Length;
                }
            }
            this.UsernameBox.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF222222");

        }

        /// <summary>
        /// Clears the placeholder, then detaches itself so it runs only once for this subscription.
        /// With an empty password it shows the password overlay at the same spot as the password
        /// box: top 292 for the registered layout, 212 otherwise.
        /// </summary>
        public void UserNameBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox obj = (TextBox)sender;

            if (obj.Text.Contains("Email / Username"))
                obj.Text = string.Empty;

            obj.GotFocus -= UserNameBox_GotFocus;
            if (passwordBox.Password == "")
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
        /// An empty box gets the placeholder back in grey; the password overlay is hidden, disabled
        /// and moved to a zero margin.
        /// </summary>
        public void UserNameBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox obj = (TextBox)sender;
            if (obj.Text == "")
            {
                obj.Text = "Email / Username";
                this.UsernameBox.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF555555");
            }
            obj.GotFocus -= UserNameBox_LostFocus;
            passwordTextBox.Visibility = Visibility.Hidden;
            passwordTextBox.IsEnabled = false;
            passwordTextBox.Margin = new Thickness(0, 0, 0, 0);

        }
        /// <summary>
        /// Clears whatever the password box held and sets '*' as the mask; it detaches itself, so
        /// this happens only on the first focus for this subscription.
        /// </summary>
        public void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox obj = (PasswordBox)sender;
            obj.Password = string.Empty;
            obj.PasswordChar = '*';
            obj.GotFocus -= PasswordBox_GotFocus;
            passwordTextBox.Visibility = Visibility.Hidden;
            passwordTextBox.IsEnabled = false;
            passwordTextBox.Margin = new Thickness(0, 0, 0, 0);
        }
        /// <summary>
        /// The first password change hides the overlay; after detaching, later changes leave it
        /// alone.
        /// </summary>
        private void passwordbox_passwordchanged(Object sender, RoutedEventArgs e)
        {
            passwordTextBox.Visibility = Visibility.Hidden;
            passwordBox.PasswordChanged -= passwordbox_passwordchanged;
        }
        /// <summary>
        /// An empty password shows the overlay again at the password box's current margin, so it
        /// lines up in either layout; otherwise the overlay is hidden.
        /// </summary>
        public void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox obj = (PasswordBox)sender;
            if (obj.Password == "")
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
            obj.GotFocus -= PasswordBox_LostFocus;
        }
        /// <summary>
        /// The overlay hides itself and shows the real password box behind it; this handler also
        /// detaches itself after the first focus.
        /// </summary>
        public void PasswordTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox obj = (TextBox)sender;
            obj.Text = string.Empty;
            obj.GotFocus -= PasswordTextBox_GotFocus;
            obj.Visibility = Visibility.Hidden;
            obj.IsEnabled = false;
            obj.Margin = new Thickness(0, 0, 0, 0);
            passwordBox.Visibility = Visibility.Visible;
        }

        
        /// <summary>
        /// Runs on a pool thread; checkOutCommand is assigned in worker_RunWorkerCompleted just
        /// before this worker starts.
        /// </summary>
        void checkoutworker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkout command start" + Environment.NewLine);
            cResponse = checkOutCommand.execute();
        }

        /// <summary>
        /// Shuts down whatever the checkout result was; neither cResponse nor e.Error is read here.
        /// </summary>
        void checkoutworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkout command ends" + Environment.NewLine);
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            Application.Current.Shutdown();
        }

        /// <summary>
        /// initCommand is created in login_click before this worker starts.
        /// </summary>
        void initworker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init command start" + Environment.NewLine);
            cResponse = initCommand.execute();
        }

        /// <summary>
        /// A null response or a non-success status resets the form with a message. Success marks
        /// initialization done, builds the authentication command and starts worker, so
        /// authentication always follows a successful initialize.
        /// </summary>
        void initworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init command end" + Environment.NewLine);
                if (cResponse == null)
                {
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init response null" + Environment.NewLine);
                    // The form is reset in place: fields emptied, button re-enabled, animation
                    // stopped.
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
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init success" + Environment.NewLine);
                    authenticationCommand = new AuthenticationCommand();
                    // Credentials are read from the controls on the UI thread, before
                    // worker_DoWork runs on another thread.
                    authenticationCommand.setArgument("UserName", UsernameBox.Text);
                    authenticationCommand.setArgument("Password", passwordBox.Password);
                    // The drive serial has every space and '.' removed before it is sent as "S2";
                    // " AB.12 3" becomes "AB123". An empty serial sends "".
                    String S2 = getHDDSerial();
                    int length;
                    length = S2.Length;
                    String S3 = String.Empty;
                    for (int i = 0; i < length;)
                    {
                        if (S2.ElementAt(i) == ' ' || S2.ElementAt(i) == '.')
                        {
                            i++;
                            continue;
                        }
                        S3 = S3 + S2.ElementAt(i).ToString();
                        i++;
                    }
                    authenticationCommand.setArgument("S2", S3);
                    authenticationCommand.setArgument("S3", "");
                    // Fixed values: "S3" is always empty and "Command" is always "0".
                    authenticationCommand.setArgument("Command", "0");
                    String[] commandLine = Environment.GetCommandLineArgs();
                    // Defaults to "0"; it becomes "1" only when args[1] is exactly "-u".
                    authenticationCommand.setArgument("Uninstall", "0");
                    if (commandLine.Length >= 2)
                    {
                        if (commandLine.ElementAt(1).Equals("-u"))
                        {
                            authenticationCommand.setArgument("Uninstall", "1");
                        }
                        else
                        {
                            authenticationCommand.setArgument("Uninstall", "0");
                        }
                    }
                    // If worker is still running, no new authentication starts and only a log line
                    // is written.
                    if (!worker.IsBusy)
                    {
                        LoginButton.IsEnabled = false;
                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker not busy" + Environment.NewLine);
                        worker.RunWorkerAsync();
                    }
                    else
                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker busy " + Environment.NewLine);

                }
                else
                {
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth failed with " + cResponse.getArgumentForIndex("Status") + Environment.NewLine);
                    // The server's Status text is shown to the user as the failure message.
                    Login_failure_message_box.Content = cResponse.getArgumentForIndex("Status");
                    LoginButton.Content = "LOGIN";
                    stopTimer();
                    dotLabel.Visibility = Visibility.Hidden;
                    UsernameBox.Text = "";
                    passwordBox.Password = "";
                    LoginButton.IsEnabled = true;

                }
            }
            catch (Exception ex)
            {
                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init failed ex " + ex.Message + Environment.NewLine);
                // Unlike the response failures, this path keeps the typed username and password.
                Login_failure_message_box.Content = "Initialization failed..Try Again.!";
                LoginButton.Content = "LOGIN";
                stopTimer();
                dotLabel.Visibility = Visibility.Hidden;
                LoginButton.IsEnabled = true;

            }

        }

        /// <summary>
        /// Parses the "ChildList" response into childList, then reads the SID-to-child user map and
        /// writes a child id, child name, index and app-blocker flag into each winUserList entry.
        /// Parsing stops at the first exception, but the user map step runs whatever the outcome,
        /// and every list entry ends with a child id.
        /// </summary>
        public void getChildList(ref Dictionary<string, ChildInfo> childList)
        {
            childList.Clear();
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getChildList()" + Environment.NewLine);
            ChildListCommand childListCommand = new ChildListCommand();
            CommandResponse response = childListCommand.execute();
            String responseString = response.getArgumentForIndex("ChildList");
            Dictionary<String, String> userSidMap = new Dictionary<String, String>();
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " childlist string " + Environment.NewLine + responseString + Environment.NewLine);
            String responseChild = responseString;

            String entry;
            String userSid, mappedChildId, filterCode;
            try
            {

                // Records must end with ';'. "u1,Ann,9,5,img;" gives UUID "u1", name "Ann", age
                // "9", filter code "5" and thumbnail "img". A last record with no ';' gives an
                // empty entry, which is logged as an empty name and dropped. "EMPTY" or "" means
                // no children.
                for(;responseChild.Length!=0&&!responseChild.Equals("EMPTY"); responseChild = after(responseChild,";"))
                {
                    ChildInfo child = new ChildInfo();
                    entry = before(responseChild, ";");
                    child.setUUID(before(entry, ","));
                    entry = after(entry, ",");
                    child.setName(before(entry, ","));
                    entry = after(entry, ",");
                    child.setAge(before(entry, ","));
                    entry = after(entry, ",");
                    filterCode = before(entry, ",");
                    entry = after(entry, ",");
                    // The thumbnail takes everything after the fourth comma, so it may itself
                    // contain commas.
                    child.setThumbnail(entry);
                    
                    // A record with an empty name is logged and skipped, so it never enters
                    // childList.
                    if (child.getName().Length != 0)
                    {
                        // Codes "4" to "7" map to named levels; "8" and every other code,
                        // including an empty one, give "Custom".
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
                        child.setFilterLevel(filterLevel);
                        // Add throws on a repeated UUID. The catch below then ends parsing:
                        // earlier children stay in the dictionary, and later ones are lost.
                        childList.Add(child.getUUID(), child);
                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist adding id & name " + child.getUUID() + " " + child.getName() + Environment.NewLine);
                    }
                    else
                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist childname empty " + Environment.NewLine);


                }
            }
            catch (Exception e1)
            {
                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist ex " + e1.Message + Environment.NewLine);
            }
            // Runs even when child parsing failed, so every account still gets a child id below.
            GetSysElranexUserMapCommand usermapcommand = new GetSysElranexUserMapCommand();
            response = usermapcommand.execute();

            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get usermap" + Environment.NewLine);
            responseString = response.getArgumentForIndex("UserMap");
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get usermap response string " + Environment.NewLine + responseString + Environment.NewLine);
            int usermapdisable = 0;
            // "#Disabled#" anywhere in the map turns filtering off for every account, and no map
            // entries are read.
            if (responseString.Contains("#Disabled#"))
            {
                usermapdisable = 1;
            }
            else
            {
                // Reads "sid,childId;" records while a ';' remains: "sidA,u1;sidB,0;" maps sidA to
                // "u1" and sidB to "0". Text after the last ';' is ignored. A repeated SID makes
                // Add throw, which this method does not catch.
                while (responseString.Length != 0 && responseString.Contains(";"))
                {
                    entry = before(responseString, ";");
                    userSid = before(entry, ",");
                    mappedChildId = after(entry, ",");
                    userSidMap.Add(userSid, mappedChildId);
                    responseString = after(responseString, ";");
                }
            }
            int j = 0;
            for (int i = 0; i < winUserList.Count; i++)
            {
                // Each entry gets child id "0" and the " DISABLE WEB FILTERING" label, with its
                // leading space, when the map is disabled or holds no entry for its SID.
                if (usermapdisable == 1)
                {
                    winUserList.ElementAt(i).setChildId("0");
                    winUserList.ElementAt(i).setChildUser(" DISABLE WEB FILTERING");
                }
                else
                {
                    try
                    {
                        String childId = "0";
                        if (userSidMap.ContainsKey(winUserList.ElementAt(i).getUserSid()))
                            childId = userSidMap[winUserList.ElementAt(i).getUserSid()];
                        else
                            childId = "0";

                        winUserList.ElementAt(i).setChildId(childId);
                        if (childId.Equals("0"))
                            winUserList.ElementAt(i).setChildUser(" DISABLE WEB FILTERING");
                        else
                            winUserList.ElementAt(i).setChildUser(childList[childId].getName());
                    }
                    catch (KeyNotFoundException e2)
                    {
                        winUserList.ElementAt(i).setChildId("0");
                        winUserList.ElementAt(i).setChildUser(" DISABLE WEB FILTERING");
                    }
                }

                // j always equals i, so each user's index is its position in winUserList; every
                // entry also starts with the app blocker off.
                winUserList.ElementAt(i).setIndex(j);
                winUserList.ElementAt(i).setAppBlockerStatus(false);
                j++;
            }
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " winuserlist updated" + Environment.NewLine);
        }
       
        /// <summary>
        /// authenticationCommand is fully built on the UI thread before this worker starts.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker starts" + Environment.NewLine);
            cResponse = authenticationCommand.execute();
        }

        /// <summary>
        /// Picks the next step from the authentication result and args[1]. With "-u" it kills the
        /// named processes and checks out; with another argument other than "-login" it goes
        /// straight to user selection. With no argument or "-login" it reads accounts, device
        /// registration and the migration flag to choose the page. Any exception resets the form
        /// with a communication failure message.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker completed" + Environment.NewLine);
            var commandLine = Environment.GetCommandLineArgs();
            try
            {
                if (cResponse == null)
                {
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth response null" + Environment.NewLine);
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
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth response not null" + Environment.NewLine);
                    // "-login" is excluded here, so an auto-login takes the full branch below, the
                    // same as a run with no arguments.
                    if (commandLine.Length >= 2 && commandLine[1] != "-login")
                    {
                        if (commandLine.ElementAt(1).Equals("-u"))
                        {
                            Process[] notifiers = System.Diagnostics.Process.GetProcessesByName("SynoTec");
                            foreach (var notifier in notifiers)
                            {
                                notifier.Kill();
                            }
                            // If the checkout worker is already busy, the app shuts down without
                            // checking out.
                            if (!checkoutworker.IsBusy)
                            {
                                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkout worker not busy" + Environment.NewLine);
                                checkOutCommand = new CheckOutCommand();
                                checkoutworker.RunWorkerAsync();
                            }
                            else
                            {
                                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkout worker busy so closing client without checkout" + Environment.NewLine);
                                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                                Application.Current.Shutdown();
                            }

                        }
                        else
                        {
                            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth success args 2 and not -u" + Environment.NewLine);
                            // On this branch winUserList is not refreshed, so it holds whatever an
                            // earlier getWindowsUsersList call left, and it is empty on a new
                            // page.
                            getChildList(ref childList);
                            this.NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));

                        }

                    }
                    else
                    {
                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth success args<2" + Environment.NewLine);
                        // Must run before getChildList, which maps the SIDs of these accounts.
                        getWindowsUsersList(ref winUserList);
                        Boolean registeredStatus = false;
                        bool isMigration;
                        // Same 32-bit-first order as the constructor, but here the native path is
                        // also tried when the 32-bit key is missing. Only a null value counts as
                        // absent.
                        RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Valtedor\\DeviceInfo");
                        if (key == null)
                        {
                            key = Registry.LocalMachine.OpenSubKey("Software\\Valtedor\\DeviceInfo");
                        }
                        if (key != null)
                        {
                            if (key.GetValue("DeviceRegistrationStatus") != null)
                            {
                                String registrationStatus = key.GetValue("DeviceRegistrationStatus").ToString();
                                if (registrationStatus == "true")
                                    registeredStatus = true;
                                else
                                    registeredStatus = false;

                                // A registered device still counts as unregistered when
                                // DeviceInActiveStatus is "true". Registration "true" with
                                // inactive "true" leads to DeviceSetup; registration "true" with
                                // no inactive value leads to SelectUserNew.
                                if (registeredStatus)
                                {
                                    // Read only when registration is "true".
                                    String statusVal = key.GetValue("DeviceInActiveStatus")?.ToString();
                                    if (statusVal == "true")
                                    {
                                        registeredStatus = false;
                                    }
                                    else
                                    {
                                        registeredStatus = true;
                                    }
                                }
                            }
                            else
                                registeredStatus = false;
                        }
                        else
                            registeredStatus = false;

                        // The flag is a case-sensitive substring test on the Status text of the
                        // authentication response.
                        isMigration = cResponse.getArgumentForIndex("Status").Contains("peregrine");

                        File.AppendAllText("TelroTorLog.txt", $"{DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss")} Status:{cResponse.getArgumentForIndex("Status")}" + Environment.NewLine);

                        // Child names and per-account child ids are filled in before either next
                        // page is built.
                        getChildList(ref childList);

                        if (isMigration)
                        {
                            PeregrineMigrationConfirmation.Params parameter = new PeregrineMigrationConfirmation.Params();
                            parameter.Username = UsernameBox.Text;
                            // The password is handed on encrypted; MigrateToPeregrine places it in
                            // its JSON as it is.
                            parameter.Password = AESCrypto.Encrypt(passwordBox.Password);

                            if (registeredStatus)
                            {
                                // registeredStatus can only be true when key was found, so this
                                // check always passes when it is reached. A missing "Device UUID"
                                // or "Profile Hash" value makes ToString throw.
                                if (key != null)
                                {
                                    parameter.DeviceUuid = key.GetValue("Device UUID").ToString();
                                    parameter.DeviceProfileHash = key.GetValue("Profile Hash").ToString();
                                }

                                // Only accounts with a real child id go into the map; blank values
                                // and "0" are skipped. UserMap stays null when no account
                                // qualifies, and a repeated SID makes Add throw.
                                foreach (WinUser user in winUserList) {
                                   if(user.getChildId() != null && !string.IsNullOrWhiteSpace(user.getChildId()) && user.getChildId() != "0")
                                    {
                                        if (parameter.UserMap == null)
                                        {
                                            parameter.UserMap = new Dictionary<string, string>();
                                        }

                                        parameter.UserMap.Add(user.getUserSid(), user.getChildId());
                                    }
                                }
                            }

                            // The confirmation page gets the page to continue to: user selection
                            // for a registered device, device setup otherwise.
                            if (registeredStatus)
                            {
                                NavigationService.Navigate(new PeregrineMigrationConfirmation(parameter, new SelectUserNew(winUserList, childList, lastActivityTime)));
                            }
                            else
                            {
                                NavigationService.Navigate(new PeregrineMigrationConfirmation(parameter, new DeviceSetup(winUserList, childList, lastActivityTime)));
                            }
                        }
                        else
                        {
                            // Without migration the same registration test picks the page
                            // directly.
                            if (registeredStatus)
                            {
                                NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
                            }
                            else
                            {
                                NavigationService.Navigate(new DeviceSetup(winUserList, childList, lastActivityTime));
                            }
                        }
                    }
                }
                else
                {
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth failed with " + cResponse.getArgumentForIndex("Status") + Environment.NewLine);
                    // A rejected login shows the server's Status text and clears both fields.
                    Login_failure_message_box.Content = cResponse.getArgumentForIndex("Status");
                    LoginButton.Content = "LOGIN";
                    stopTimer();
                    dotLabel.Visibility = Visibility.Hidden;
                    UsernameBox.Text = "";
                    passwordBox.Password = "";
                    LoginButton.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // The message and the full exception text are both logged before the form is
                // reset.
                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ex in worker " + ex.Message + Environment.NewLine);
                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ex in worker " + ex.ToString() + Environment.NewLine);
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
        /// Handles the update markers in args[1]; login_loaded checks the hidden check box only
        /// when args[1] holds one of them, so index 1 exists whenever that happens.
        /// </summary>
        private void updateArgumentsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var commandLine = Environment.GetCommandLineArgs();
            if (commandLine.ElementAt(1).Contains("ValtedorUptodate:"))
            {
                // Only text after the marker is used; a marker with nothing after it opens no
                // page.
                String temp = after(commandLine.ElementAt(1), "ValtedorUptodate:");
                if (!temp.Equals(""))
                {
                    
                    // "ValtedorUptodate:3.1::" gives version "3.1". With no "::", before() returns
                    // "" and an empty version is passed.
                    String updateVersion = before(temp, "::");
                    this.NavigationService.Navigate(new ValtedorUptodate(null, null, updateVersion, true, lastActivityTime));
                }



            }
            // The second marker is tested on its own, so an argument holding both markers handles
            // both in turn.
            if (commandLine.ElementAt(1).Contains("Update:"))
            {
                String temp = after(commandLine.ElementAt(1), "Update:");
                if (!temp.Equals(""))
                {
                    // Fields are separated by "::", and each must be followed by one:
                    // "Update:1.0::2.0::a-x86.msi,a-x64.msi::Fixes::" gives current "1.0", new
                    // "2.0", a URL list and info "Fixes".
                    String currentVersion = before(temp, "::");
                    temp = after(temp, "::");
                    String newVersion = before(temp, "::");
                    temp = after(temp, "::");
                    String url = before(temp, "::");
                    bool is64bit = Environment.Is64BitOperatingSystem;
                    // The URL field is a comma list; the first entry naming the OS architecture
                    // wins. With that example on a 64-bit OS, url becomes "a-x64.msi".
                    String[] urlArray = url.Split(',');
                    // If no entry names the architecture, url keeps the whole comma list.
                    foreach (var candidate in urlArray)
                    {
                        if (is64bit)
                        {
                            if (candidate.Contains("x64"))
                            {
                                
                                url = candidate;
                                break;
                            }
                        }
                        else
                        {
                            if (candidate.Contains("x86"))
                            {
                                
                                url = candidate;
                                break;
                            }
                        }
                    }
                    temp = after(temp, "::");
                    String versionInfo = before(temp, "::");
                    // An empty version info is replaced by "Bug Fixes".
                    if (versionInfo.Equals(""))
                    {
                        versionInfo = "Bug Fixes";
                    }

                    // The update page gets the chosen URL, the new version, the release notes and
                    // the current version.
                    this.NavigationService.Navigate(new NewUpdateAvailable(null, url, newVersion, versionInfo, currentVersion));
                }


            }
        }
        /// <summary>
        /// Returns the SerialNumber of the media object whose text form contains "PHYSICALDRIVE0".
        /// It returns "" when there is no such object, when its serial is null, or when the query
        /// throws, and callers send that "" as "S2".
        /// </summary>
        private string getHDDSerial()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");

                foreach (ManagementObject wmi_HD in searcher.Get())
                {
                    var mediaPath = wmi_HD.ToString();
                    if (mediaPath.Contains("PHYSICALDRIVE0"))
                    {
                        if (wmi_HD["SerialNumber"] != null) return wmi_HD["SerialNumber"].ToString();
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
        /// Starts the dot animation first, so each validation failure below has to stop it again.
        /// Empty fields and names without '@' are rejected locally; the "Email / Username"
        /// placeholder has no '@', so it fails here. Otherwise the first attempt runs initialize,
        /// and authentication follows in initworker_RunWorkerCompleted; later attempts build and
        /// run the authentication command directly.
        /// </summary>
        private void login_click(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            String sourceName = AppDomain.CurrentDomain.BaseDirectory;
            LoginButton.Content = "Authenticating";
            dotLabel.Visibility = Visibility.Visible;
            startTimer();
            Login_failure_message_box.Content = "";
            // The failure label is cleared and made visible so that any message set below shows
            // up.
            Login_failure_message_box.Visibility = Visibility.Visible;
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

                if (!initializeStatus)
                {
                    // The button is disabled before initialize starts; the completion handler
                    // enables it again on every failure path.
                    LoginButton.IsEnabled = false;
                    initCommand = new InitializeCommand();
                    if (!initworker.IsBusy) initworker.RunWorkerAsync();

                }
                else
                {
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init success" + Environment.NewLine);
                    // This branch builds the same arguments as the success path of
                    // initworker_RunWorkerCompleted, so both authentication requests carry
                    // identical fields.
                    authenticationCommand = new AuthenticationCommand();
                    authenticationCommand.setArgument("UserName", UsernameBox.Text);
                    authenticationCommand.setArgument("Password", passwordBox.Password);
                    String S2 = getHDDSerial();
                    int length;

                    length = S2.Length;
                    String S3 = String.Empty;
                    for (int i = 0; i < length; )
                    {
                        if (S2.ElementAt(i) == ' ' || S2.ElementAt(i) == '.')
                        {
                            i++;
                            continue;
                        }
                        S3 = S3 + S2.ElementAt(i).ToString();
                        i++;
                    }
                    authenticationCommand.setArgument("S2", S3);
                    authenticationCommand.setArgument("S3", "");
                    authenticationCommand.setArgument("Command", "0");
                    String[] commandLine = Environment.GetCommandLineArgs();
                    authenticationCommand.setArgument("Uninstall", "0");
                    if (commandLine.Length >= 2)
                    {
                        if (commandLine.ElementAt(1).Equals("-u"))
                        {
                            authenticationCommand.setArgument("Uninstall", "1");
                        }
                        else
                        {
                            authenticationCommand.setArgument("Uninstall", "0");
                        }
                    }

                    // If worker is still running, no request is sent and only a log line is
                    // written.
                    if (!worker.IsBusy){ LoginButton.IsEnabled = false; File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker not busy" + Environment.NewLine); worker.RunWorkerAsync(); }
                    else File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth worker busy " + Environment.NewLine);
                }



            }
            
        }
        /// <summary>
        /// Opens the sign-up page through the shell, which needs UseShellExecute to launch a URL in
        /// the default browser. It also shows the password overlay at the unregistered layout's
        /// position.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            passwordTextBox.Visibility = Visibility.Visible;
            passwordTextBox.Margin = new Thickness(200, 212, 0, 0);
            lastActivityTime = DateTime.Now;
            Process.Start(new ProcessStartInfo("https://www.valtedor.example/pricing") { UseShellExecute = true });
        }
        
        /// <summary>
        /// Enter in the password box starts a login; the null arguments do no harm because
        /// login_click uses neither.
        /// </summary>
        private void passwordKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                login_click(null, null);
            }
        }

        /// <summary>
        /// Once the page has loaded, navigation is available, so checking the hidden box here
        /// raises its Checked event at a point where navigating can work.
        /// </summary>
        private void login_loaded(object sender, RoutedEventArgs e)
        {
            var commandLine = Environment.GetCommandLineArgs();
            if (commandLine.Length >= 2)
            {

                if (commandLine.ElementAt(1).Contains("Update:") || (commandLine.ElementAt(1).Contains("ValtedorUptodate:")))
                {
                    (updateArgumentsCheckBox).IsChecked = true;


                }
            }
        }

        /// <summary>
        /// Stops the manager service, runs the IOCP.exe found at falconSvc with "-u" and waits,
        /// kills the named processes, and removes both registry trees. It then runs the IOCP.exe
        /// found at peregrineSvc with "-i" and waits, and restarts the service. The order matters:
        /// registration data is deleted only after the old service is removed and before the new
        /// one is installed. Last, it relaunches the UI with the encrypted migration JSON and shuts
        /// this instance down.
        /// </summary>
        public static void MigrateToPeregrine(PeregrineMigrationConfirmation.Params parameter)
        {
            // Three ".." steps climb from the running executable to the folder above its install
            // folder. With <root>\Falcon\User Interface Files\TelroTor.exe the base is <root>, so
            // both service paths and the relaunch path below resolve under <root>.
            String basedir = Path.GetFullPath(Path.Combine(System.Reflection.Assembly.GetExecutingAssembly().Location, @"..\..\.."));
            var peregrineSvc = Path.Combine(basedir, @"Service Files\IOCP.exe");
            var falconSvc = Path.Combine(basedir, @"Falcon\Service Files\IOCP.exe");
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Peregrine Svc Path:" + peregrineSvc + Environment.NewLine);
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Falcon Svc Path:" + falconSvc + Environment.NewLine);

            // The service is stopped before its executable is removed and started again only after
            // the new install has finished.
            Valtedor.Utils.WindowsServiceUtils.StopService("Valtedor_Manager");
            var smClientProc = Process.Start(falconSvc, "-u");
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Uninstall falcon service started. waiting for exit...\n");

            // Each installer run blocks this thread until it exits; its exit code is not checked.
            smClientProc.WaitForExit();
            smClientProc.Close();
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + @" Falcon service uninstalled successfully" + "\n");

            foreach (var item in Process.GetProcesses())
            {
                if (item.ProcessName == "SynoTec")
                {
                    item.Kill();
                }
            }

            // With false as the second argument, a missing key tree is not an error, so both views
            // can be cleared without checking which one exists.
            Registry.LocalMachine.DeleteSubKeyTree("Software\\Wow6432Node\\Valtedor", false);
            Registry.LocalMachine.DeleteSubKeyTree("Software\\Valtedor", false);

            var smClientProc1 = Process.Start(peregrineSvc, "-i");
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + @" Install peregrine service started. waiting for exit..." + "\n");

            smClientProc1.WaitForExit();
            smClientProc1.Close();
            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + @" Peregrine service installed successfully" + "\n");

            Valtedor.Utils.WindowsServiceUtils.StartService("Valtedor_Manager");

            var param = "{";
            param += "\"user\":{\"email\":\"" + parameter.Username + "\",\"password\":\"" + parameter.Password + "\"}";
            if (!string.IsNullOrEmpty(parameter.DeviceUuid))
            {
                param += ",\"device\":{";
                param += "\"uuid\":\"" + parameter.DeviceUuid + "\",\"profile_hash\":\"" + parameter.DeviceProfileHash + "\"";
                param += "}";

                if (parameter.UserMap != null && parameter.UserMap.Count > 0)
                {
                    param += ",\"user_map\":{";
                    for (var i = 0; i < parameter.UserMap.Count; i++)
                    {
                        var entry = parameter.UserMap.ElementAt(i);
                        param += "\"" + entry.Key + "\":\"" + entry.Value + "\"";
                        // A comma follows every entry except the last, so two entries produce
                        // "sidA":"u1","sidB":"u2".
                        if (i != parameter.UserMap.Count - 1)
                        {
                            param += ",";
                        }
                    }
                    param += "}";
                }
            }
            param += "}";

            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Migration param prepared" + Environment.NewLine);


            // The new UI instance gets "-migrate" followed by the encrypted JSON as its argument
            // text; this instance then shuts down.
            Process.Start(Path.Combine(basedir, @"User Interface Files\TelroTor.exe"), "-migrate " + AESCrypto.Encrypt(param));
            Application.Current.Shutdown();
        }

    }
}
