/*
 * Drives a WPF login page that authenticates a user against a remote service and then, through a
 * chain of four background workers, loads child profiles, requests a Windows Active Directory
 * integration for the current domain and fetches external user mappings before navigating to a
 * user-selection page. Clicking the login button, or pressing Return in the password box,
 * validates the input, stores the credentials in fields and starts the first worker. Each worker's
 * completion handler runs back on the UI thread, checks the response its worker stored in a shared
 * field and, on success, starts the next worker. The response fields, the integration request
 * object and the child-id dictionary are shared between the background and UI stages, so the steps
 * only work in this order. Progress and failure text goes to a label, and each step appends a
 * timestamped line to a log file in the working directory.
 */
using System. Windows;
using System. Windows. Controls;
using System. Windows. Input;
using System. Windows. Media;
using System. Windows. Media. Imaging;
using System. Windows. Shapes;
using System. ComponentModel;
using System. DirectoryServices. AccountManagement;
using System. IO;
using Microsoft. Win32;
using ValtedorLibrary;
using System. Net;
using System. Net. NetworkInformation;
using System. Security. Cryptography;
using System. Text;
using System;
using System. DirectoryServices;
using System. Collections.Generic;
using System. Diagnostics;
using Valtedor;
using TelroTor;
using System. Linq;
using System. Management;
namespace DalmeNex
{
    /// <summary>
    /// Interaction logic for login.xaml
    /// </summary>
    public partial class Login : Page
    {
        /// <summary>
        /// Each worker performs one remote call on a background thread; its DoWork writes a
        /// response field and its RunWorkerCompleted reads that field and starts the next worker,
        /// so the four form a strict chain.
        /// </summary>
        readonly BackgroundWorker loginBackgroundWorker = new BackgroundWorker();
        readonly BackgroundWorker listAllProfilesBackgroundWorker = new BackgroundWorker();
        readonly BackgroundWorker requestIntegrationBackgroundWorker = new BackgroundWorker();
        readonly BackgroundWorker listExternalMappingBackgroundWorker = new BackgroundWorker();


        /// <summary>
        /// Results handed from DoWork handlers to completion handlers; each is overwritten only
        /// when its worker's call returns.
        /// </summary>
        private Valtedor.LoginResponse lResponse = null;
        private Valtedor.ListAllProfilesResponse lapResponse = null;
        private ValtedorLibrary.WindowsActiveDirectory wad = new ValtedorLibrary.WindowsActiveDirectory();
        /// <summary>
        /// Integration request built in requestIntegration_Worker_DoWork; its id is filled in from
        /// the response on success, and the same object is then sent by
        /// listExternalMapping_Worker_DoWork and passed on to SelectUsersNew.
        /// </summary>
        private ValtedorWebApiRequest.requestIntegration ri = new ValtedorWebApiRequest.requestIntegration();
        private ValtedorWebApiRequest.requestIntegrationDomain rid = new ValtedorWebApiRequest.requestIntegrationDomain();
        private ValtedorLibrary.RequestIntegrationResponse requestIntegrationResponse = null;
        private ValtedorLibrary.ListExternalUserMappingResponse listResponse = null;

        private string rUserName = null;
        private string rPassword = null;
        /// <summary>
        /// Credentials copied from the input boxes in login_click and read by login_Worker_DoWork
        /// on the worker thread.
        /// </summary>
        private string gUserName = null;
        private string gPassword = null;

        /// <summary>
        /// Child profile id to name, filled by the profile listing completion handler or by
        /// getChildList, and handed to the next page.
        /// </summary>
        Dictionary<int, string> childList = new Dictionary<int, string>();
        /// <summary>
        /// Wires the four workers, loads the logo and background images from the Images folder
        /// beside the executable, hides the sign-up controls and resizes the login panel.
        /// </summary>
        public Login()
        {
            InitializeComponent();

            // The hh format is the 12-hour clock with no AM/PM marker, so entries written at 01:00
            // and 13:00 both show 01.
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Login()" + Environment.NewLine);
            FocusManager.SetFocusedElement(this, UsernameBox);
          
            // Handlers are attached once per instance; each constructor does this itself, so a new
            // constructor has to repeat this wiring.
            loginBackgroundWorker.DoWork += login_Worker_DoWork;
            loginBackgroundWorker.RunWorkerCompleted += login_Worker_RunWorkerCompleted;

            listAllProfilesBackgroundWorker.DoWork += listAllProfiles_Worker_DoWork;
            listAllProfilesBackgroundWorker.RunWorkerCompleted += listAllProfiles_Worker_RunWorkerCompleted;

            requestIntegrationBackgroundWorker.DoWork += requestIntegration_Worker_DoWork;
            requestIntegrationBackgroundWorker.RunWorkerCompleted += requestIntegration_Worker_RunWorkerCompleted;

            listExternalMappingBackgroundWorker.DoWork += listExternalMapping_Worker_DoWork;
            listExternalMappingBackgroundWorker.RunWorkerCompleted += listExternalMapping_Worker_RunWorkerCompleted;

            ImageSource imgSource = null;
            String picStr;
            try
            {
                // BaseDirectory ends with a separator, so the relative path is simply appended; a
                // base of C:\App\ gives C:\App\Images\ followed by the file name.
                picStr = System.AppDomain.CurrentDomain.BaseDirectory + "Images\\valtedor_new_logo.png";
                imgSource = new BitmapImage(
                    new Uri(picStr));
            }
            catch (Exception)
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " valtedor_new_logo.png missing" + Environment.NewLine);
                // OnExplicitShutdown is set first so the Shutdown call with exit code -1 ends the
                // application, and return skips the rest of the constructor.
                App.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                App.Current.Shutdown(-1);
                return;
            }
            valtedorLogo.Source = imgSource;

            ImageBrush ib = new ImageBrush();
            String ibFile = System.AppDomain.CurrentDomain.BaseDirectory + "Images\\img_login.png";
            // Unlike the logo, this image is loaded outside any try, so a failure here propagates
            // out of the constructor to whoever creates the page.
            ib.ImageSource = new BitmapImage(new Uri(ibFile));
            loginellipse.Fill = ib;

            createAccountLabel.Visibility = Visibility.Hidden;
            Signupbutton.Visibility = Visibility.Hidden;
            haveValtedorAccountLabel.Visibility = Visibility.Hidden;
            border1.Height = 230;
            border1.Margin = new Thickness(355, 165, 0, 0);
            LoginButton.Width = 268;
            LoginButton.Margin = new Thickness(387, 335, 0, 0);

            // Checks the Wow6432Node path first, where keys written by 32-bit programs under
            // HKLM\Software appear on 64-bit Windows, then the native path.
            RegistryKey recoveryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Valtedor\\AdminInfo");
            Boolean recoveryModeOn = false;
            if (recoveryKey != null)
            {
                recoveryModeOn = true;
            }
            else
            {
                recoveryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Valtedor\\AdminInfo");
                if (recoveryKey != null)
                {
                    recoveryModeOn = true;
                }
                else
                {
                    recoveryModeOn = false;
                }
            }
            recoveryModeOn = false;
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " End of Login()" + Environment.NewLine);
        }

        /// <summary>
        /// Same setup as the parameterless constructor, then shows errorStatus in the message
        /// label, letting a caller open the page with a message already displayed.
        /// </summary>
        public Login(String errorStatus)
        {
            InitializeComponent();

            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Login() Error " + errorStatus + Environment.NewLine);
            FocusManager.SetFocusedElement(this, UsernameBox);

            loginBackgroundWorker.DoWork += login_Worker_DoWork;
            loginBackgroundWorker.RunWorkerCompleted += login_Worker_RunWorkerCompleted;

            listAllProfilesBackgroundWorker.DoWork += listAllProfiles_Worker_DoWork;
            listAllProfilesBackgroundWorker.RunWorkerCompleted += listAllProfiles_Worker_RunWorkerCompleted;

            requestIntegrationBackgroundWorker.DoWork += requestIntegration_Worker_DoWork;
            requestIntegrationBackgroundWorker.RunWorkerCompleted += requestIntegration_Worker_RunWorkerCompleted;

            listExternalMappingBackgroundWorker.DoWork += listExternalMapping_Worker_DoWork;
            listExternalMappingBackgroundWorker.RunWorkerCompleted += listExternalMapping_Worker_RunWorkerCompleted;

            ImageSource imgSource = null;
            String picStr;
            try
            {
                picStr = System.AppDomain.CurrentDomain.BaseDirectory + "Images\\valtedor_new_logo.png";
                imgSource = new BitmapImage(
                    new Uri(picStr));
            }
            catch (Exception)
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " valtedor_new_logo.png missing" + Environment.NewLine);
                App.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                App.Current.Shutdown(-1);
                return;
            }
            valtedorLogo.Source = imgSource;

            ImageBrush ib = new ImageBrush();
            String ibFile = System.AppDomain.CurrentDomain.BaseDirectory + "Images\\img_login.png";
            ib.ImageSource = new BitmapImage(new Uri(ibFile));
            loginellipse.Fill = ib;

            createAccountLabel.Visibility = Visibility.Hidden;
            Signupbutton.Visibility = Visibility.Hidden;
            haveValtedorAccountLabel.Visibility = Visibility.Hidden;
            border1.Height = 230;
            border1.Margin = new Thickness(355, 165, 0, 0);
            LoginButton.Width = 268;
            LoginButton.Margin = new Thickness(387, 335, 0, 0);

            RegistryKey recoveryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Valtedor\\AdminInfo");
            Boolean recoveryModeOn = false;
            if (recoveryKey != null)
            {
                recoveryModeOn = true;
            }
            else
            {
                recoveryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Valtedor\\AdminInfo");
                if (recoveryKey != null)
                {
                    recoveryModeOn = true;
                }
                else
                {
                    recoveryModeOn = false;
                }
            }
            recoveryModeOn = false;
            Login_failure_message_box.Content = errorStatus;
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " End of Login()" + Environment.NewLine);
        }
        /// <summary>
        /// Returns the text before the first occurrence of pos, or an empty string when pos is
        /// absent; before("12,a,b", ",") gives "12".
        /// </summary>
        public String before(String input, String pos)
        {
            int first = input.IndexOf(pos);
            if (first == -1) return "";
            else return input.Substring(0, first);

        }

        /// <summary>
        /// Returns the text after the first occurrence of pos, or empty when pos is absent;
        /// after("12,a,b", ",") gives "a,b". Because absence yields empty rather than the input,
        /// loops that walk a list with it end once the last separator is consumed.
        /// </summary>
        public String after(String input, String pos)
        {
            int first = input.IndexOf(pos);
            if (first == -1) return "";
            else return input.Substring(first + pos.Length);

        }
        /// <summary>
        /// Queries WMI Win32_PhysicalMedia and decides on the first returned object alone: its
        /// SerialNumber as a string if set, otherwise "NONE"; an empty result set also gives
        /// "NONE", and later objects are never examined.
        /// </summary>
        private String getHDDSerial()
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getHDDSerial()" + Environment.NewLine);
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            foreach (ManagementObject wmi_HD in searcher.Get())
            {
                if (wmi_HD["SerialNumber"] != null)
                {
                    File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + wmi_HD["SerialNumber"].ToString() + Environment.NewLine);
                    return wmi_HD["SerialNumber"].ToString();
                }
                else
                {
                    File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Serial NULL" + Environment.NewLine);
                    return "NONE";
                }
            }
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Empty HDD String" + Environment.NewLine);
            return "NONE";
        }
        /// <summary>
        /// Hashes the ASCII bytes of input with MD5 and returns the 16-byte digest as 32 lowercase
        /// hex characters; for example "abc" gives 900150983cd24fb0d6963f7d28e17f72.
        /// </summary>
        public string CalculateMD5Hash(string input)
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " CalculateMD5Hash()" + Environment.NewLine);
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding turns every non-ASCII character into '?', so inputs differing only in
            // such characters produce the same hash.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // x2 pads each byte to two lowercase digits, so byte 0x0A becomes "0a" rather than
                // "a".
                sb.Append(hash[i].ToString("x2"));
            }
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " CalculateMD5Hash() done" + Environment.NewLine);
            return sb.ToString();
        }
        /// <summary>
        /// Returns the physical address of the first interface that reports a non-empty one, as hex
        /// digits without separators; an interface with an empty address leaves the result empty,
        /// so the next one is tried. Returns empty when no interface has an address.
        /// </summary>
        private String GetMacAddress()
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " GetMacAddress() " + Environment.NewLine);
            NetworkInterface[] Interfaces = NetworkInterface.GetAllNetworkInterfaces();
            String sMacAddress = string.Empty;
            foreach (NetworkInterface adapter in Interfaces)
            {
                if (sMacAddress == String.Empty)
                {
                    sMacAddress = adapter.GetPhysicalAddress().ToString();
                }
            }
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " GetMacAddress() " + sMacAddress.ToString() + Environment.NewLine);
            return sMacAddress;
        }

        /// <summary>
        /// Configures the client, sends the user's e-mail with the MD5 hex of the password plus a
        /// device signature pair, the lowercased MAC address and the disk serial without leading
        /// spaces, and stores the reply in lResponse for the completion handler.
        /// </summary>
        private void login_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " login_worker_dowork" + Environment.NewLine);
            Valtedor.ValtedorInit valtedorInit = new Valtedor.ValtedorInit();
            valtedorInit.setClientID("YOUR_CLIENT_ID");
            valtedorInit.setClientKey("YOUR_CLIENT_KEY");
            valtedorInit.setClientVersion("1.0");
            // The environment variable, when set, overrides the built-in server URL.
            valtedorInit.setServerUrl(Environment.GetEnvironmentVariable("VALTEDOR_SERVER_URL") ?? "https://api.service.example/api/");
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Valtedor init success" + Environment.NewLine);
            Valtedor.ValtedorAuthentication valtedorAuthtn = new Valtedor.ValtedorAuthentication();
            ValtedorWebApiRequest.user configInitUser = new ValtedorWebApiRequest.user();
            configInitUser.email = gUserName;
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " User=" + configInitUser.email.ToString() + Environment.NewLine);
            string md5HashStr = CalculateMD5Hash(gPassword);
            configInitUser.password = md5HashStr;
            ValtedorWebApiRequest.device configInitDevice = new ValtedorWebApiRequest.device();
            configInitDevice.signature1 = GetMacAddress().ToLower();
             File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Sig1=" + configInitDevice.signature1.ToString() + Environment.NewLine);
             String hddSerial=getHDDSerial();
             // Strips leading spaces one at a time: when the string starts with a space, after(s,
             // " ") drops exactly that space, so "  AB12" becomes " AB12" and then "AB12";
             // trailing spaces stay.
             while(true){
                 if (hddSerial.Length > 0 && hddSerial.ElementAt(0) == ' ')
                     hddSerial = after(hddSerial, " ");
                 else
                     break;
             }
             configInitDevice.signature2 = hddSerial;
             File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Sig2=" + configInitDevice.signature2.ToString() + Environment.NewLine);
            
            // An exception thrown here is delivered to RunWorkerCompleted as e.Error; the handler
            // below looks only at lResponse.
            lResponse = valtedorAuthtn.doLogin(configInitUser, configInitDevice);
        }

        /// <summary>
        /// Runs on the UI thread. A null response or one without a session shows the retry message;
        /// a session counts as success and starts the profile listing worker.
        /// </summary>
        private void login_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " login_worker_completed" + Environment.NewLine);
            if (lResponse == null)
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " status null" + Environment.NewLine);
                Login_failure_message_box.Content = "Login failed...please try again later...";
            }
            else
            {
                string res = lResponse.getStatus();
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " status " + res.ToString() + Environment.NewLine);
                string rstatusCode = lResponse.getStatusCode();
                ValtedorWebApiResponse.responseSession rsession = lResponse.session;
                if (rsession == null)
                {
                    File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Session empty" + Environment.NewLine);
                    int errorNumber = Convert.ToInt32(rstatusCode);
                    Login_failure_message_box.Content = "Login failed...please try again later...";
                }
                else
                {
                    File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Login Success" + Environment.NewLine);
                    Login_failure_message_box.Content = "Loading Valtedor child settings...";
                    // IsBusy prevents RunWorkerAsync from throwing while an earlier run is still
                    // active; in that case the step is only logged and the chain stops here.
                    if (!listAllProfilesBackgroundWorker.IsBusy)
                        listAllProfilesBackgroundWorker.RunWorkerAsync();
                    else
                        File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " listAllProfilesbackgroundworker busy" + Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Calls the profile listing with no arguments and stores the reply for the completion
        /// handler.
        /// </summary>
        private void listAllProfiles_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " listAllProfiles worker dowork" + Environment.NewLine);
            Valtedor.ValtedorUser valtedorUser = new Valtedor.ValtedorUser();
            lapResponse = valtedorUser.listAllProfiles();
        }

        /// <summary>
        /// Status code "001" is treated as failure. Otherwise each profile id is parsed to an int
        /// and mapped to its name in childList, and the integration worker starts even when the
        /// list is empty; a null profile array stops the chain with only a log entry.
        /// </summary>
        private void listAllProfiles_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (lapResponse == null)
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ListAllProfiles response null" + Environment.NewLine);
                Login_failure_message_box.Content = "Couldn't load child user settings.!";
            }
            else
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ListAllProfiles Complete Status code" + lapResponse.getStatusCode().ToString() + Environment.NewLine);
                if (lapResponse.getStatusCode().Equals("001"))
                {
                    Login_failure_message_box.Content = "Login failed...please try again later...";
                }
                else
                {
                    ValtedorWebApiResponse.profilesProfile[] profileInfoList = lapResponse.profileslist;
                    if (profileInfoList != null)
                    {
                        File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " No of profiles = " + profileInfoList.Count().ToString() + Environment.NewLine);
                        
                        // A second log-in on this page reads the profiles anew.
                        childList.Clear();
                        if (profileInfoList.Count() > 0)
                        {
                            for (int i = 0; i < profileInfoList.Count(); i++)
                            {
                                String profileId = profileInfoList.ElementAt(i).id;
                                // Convert.ToInt32 throws on a non-numeric id and Dictionary.Add
                                // throws on a duplicate id; either exception leaves this handler.
                                int childId = Convert.ToInt32(profileId);
                                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Child Id " + profileId + " Name " + profileInfoList.ElementAt(i).name.ToString() + Environment.NewLine);
                                childList.Add(childId, profileInfoList.ElementAt(i).name.ToString());
                            }
                        }
                        Login_failure_message_box.Content = "Checking AD integration...";
                        if (!requestIntegrationBackgroundWorker.IsBusy)
                            requestIntegrationBackgroundWorker.RunWorkerAsync();
                        else
                            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " RequestIntegration Worker busy" + Environment.NewLine);                  

                    }else
                    {
                        File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Profile List empty" + Environment.NewLine);
                    }
                    
                }
            }

        }

        /// <summary>
        /// Builds the integration request from Environment.UserDomainName, which is the machine
        /// name when the user is logged on with a local account, with the type
        /// windows_active_directory, and stores the reply.
        /// </summary>
        private void requestIntegration_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " RI worker starts" + Environment.NewLine);
            // The shared wad, ri and rid fields are replaced on every run, so the mapping step
            // always uses the objects from the latest run.
            wad = new WindowsActiveDirectory();
            
            ri = new ValtedorWebApiRequest.requestIntegration();
            rid = new ValtedorWebApiRequest.requestIntegrationDomain();
            rid.name = Environment.UserDomainName;
            ri.domain = rid;

            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Domain " + rid.name.ToString() + Environment.NewLine);
            ri.type = "windows_active_directory";
            requestIntegrationResponse = wad.requestIntegration(ri);
        }

        /// <summary>
        /// Any status other than "000" navigates to the Active Directory error page; with "000" the
        /// integration id from the response is stored and the mapping worker is started.
        /// </summary>
        private void requestIntegration_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {                 
            if (requestIntegrationResponse == null)
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " RI worker completed status failed" + Environment.NewLine);
                Login_failure_message_box.Content = "Couldn't get integration.!";
            }
            else
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " RI worker completed" + Environment.NewLine);
                string rstatusCode = requestIntegrationResponse.getStatusCode();
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " RI worker status " + rstatusCode.ToString() + Environment.NewLine);
                if (!rstatusCode.Equals("000"))
                {
                    NavigationService.Navigate(new ActiveDirectoryError());

                }
                else
                {
                    if (rstatusCode.Equals("001"))
                    {
                        Login_failure_message_box.Content = "Login failed...please try again later...";
                    }
                    else
                    {

                        // ri.id must be set before the mapping worker runs, because
                        // listExternalUserMapping receives this same ri object.
                        ri.id = requestIntegrationResponse.integration.id;
                        File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " RI ID " + ri.id.ToString() + Environment.NewLine);
                        Login_failure_message_box.Content = "Loading user settings...";
                        Login_failure_message_box2.Content = "it may take few mins...please wait...";
                        if (!listExternalMappingBackgroundWorker.IsBusy)
                            listExternalMappingBackgroundWorker.RunWorkerAsync();
                        else
                            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ListExMap busy" + Environment.NewLine);

                    }
                }
            }
        }
        /// <summary>
        /// Fetches external user mappings for the integration held in ri, which must already carry
        /// the id set by the previous completion handler.
        /// </summary>
        private void listExternalMapping_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ListExMap do work" + Environment.NewLine);
            listResponse = wad.listExternalUserMapping(ri);
        }

        /// <summary>
        /// Status "001" shows an error; otherwise the maps are keyed by name and passed to
        /// SelectUsersNew together with childList and ri.
        /// </summary>
        private void listExternalMapping_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (listResponse == null)
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ListExMap worker completed status failed" + Environment.NewLine);
                Login_failure_message_box.Content = "Couldn't load user mapping.!";
            }
            else
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ListExMap worker completed status " + listResponse.ToString() + Environment.NewLine);
                if (listResponse.getStatusCode().Equals("001"))
                {
                    Login_failure_message_box.Content = "Couldn't load user mapping.! (001)";
                }
                else
                {
                    ValtedorWebApiResponse.responseUserMap[] resuserMap;
                    resuserMap = listResponse.userMaps;
                    File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Usermap count " + resuserMap.Count().ToString() + Environment.NewLine);
                    
                    Dictionary<String, ValtedorWebApiResponse.responseUserMap> tempKeyValue = new Dictionary<String, ValtedorWebApiResponse.responseUserMap>();
                    for (int i = 0; i < resuserMap.Count(); i++)
                    {
                        // Dictionary.Add throws when two maps share a name or a name is null, so
                        // each name must be set and unique.
                        tempKeyValue.Add(resuserMap.ElementAt(i).name, resuserMap.ElementAt(i));
                    }
                    Login_failure_message_box.Content = "Loading user settings...";
                    // The dictionaries and ri handed over are the same objects this page holds;
                    // ref additionally lets SelectUsersNew reassign the variables passed in.
                    NavigationService.Navigate(new SelectUsersNew(ref childList, ref ri, ref tempKeyValue, true, null, null));
                }
                
            }
        }

        /// <summary>
        /// Parses a semicolon-separated list from a command response, each entry being
        /// id,field,name, and adds id to name, skipping entries with an empty name.
        /// "3,x,Ann;5,y,Bob;" adds 3 to Ann and 5 to Bob; without the final semicolon, before() on
        /// "5,y,Bob" finds no ';', yields an empty entry and Bob is skipped, so every entry must
        /// end with ';'.
        /// </summary>
        public void getChildList(ref Dictionary<int, string> childList)
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getChildList()" + Environment.NewLine);
            ChildListCommand childListCommand = new ChildListCommand();
            CommandResponse commandResponse = childListCommand.execute();
            string childListString = commandResponse.getArgumentForIndex("ChildList");
            string remaining = childListString;
            string entry, childName, childId;
            try
            {
                // The loop ends on the text "EMPTY" or when no text remains; a null list, a
                // non-numeric id or a duplicate key throws into the catch, which keeps the entries
                // already added.
                for (; remaining.Length != 0 && !remaining.Equals("EMPTY"); remaining = after(remaining, ";"))
                {
                    entry = before(remaining, ";");
                    childId = before(entry, ",");
                    entry = after(entry, ",");
                    entry = after(entry, ",");
                    childName = entry;
                    if (childName.Length != 0)
                        childList.Add(Convert.ToInt32(childId), childName);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rejects empty fields and user names without '@' by clearing both boxes; otherwise it
        /// copies the credentials into the shared fields and starts the login worker, which reads
        /// them off the UI thread.
        /// </summary>
        private void login_click(object sender, RoutedEventArgs e)
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " login_click" + Environment.NewLine);
            Login_failure_message_box.Content = "Authenticating...please wait...";
            Login_failure_message_box.Visibility = System.Windows.Visibility.Visible;
            if (UsernameBox.Text.Equals("") || passwordBox.Password.Equals(""))
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " userName/pwd empty" + Environment.NewLine);
                Login_failure_message_box.Content = "UserName or Password can't be Empty";
                UsernameBox.Text = "";
                passwordBox.Password = "";

            }
            else if (!UsernameBox.Text.Contains("@"))
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " invalid username/pwd" + Environment.NewLine);
                Login_failure_message_box.Content = "Invalid UserName or Password";
                UsernameBox.Text = "";
                passwordBox.Password = "";

            }
            else
            {
                //1. doLogin
                //2. listAllProfiles
                //3. requestIntegration
                //4. listExternalUserMapping

                gUserName = UsernameBox.Text;
                gPassword = passwordBox.Password;
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " UserName " + gUserName.ToString() + Environment.NewLine);
                // A second click while the login worker runs is only logged, although the
                // credential fields have already been overwritten with the new entries.
                if (!loginBackgroundWorker.IsBusy)
                    loginBackgroundWorker.RunWorkerAsync();
                else
                    File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " login worker busy" + Environment.NewLine);
                
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute makes the URL open in the default browser; on .NET Core it defaults
            // to false, and starting a URL without it fails.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.vendor.example/pricing") { UseShellExecute = true });
        }

        /// <summary>
        /// Return in the password box takes the same path as the button; passing null sender and
        /// arguments works because login_click reads neither.
        /// </summary>
        private void passwordKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                login_click(null, null);
            }
        }



    }

}
