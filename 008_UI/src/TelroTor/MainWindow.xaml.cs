/*
 * Runs the main window of a WPF client that decides at startup what this launch should do, based
 * on registry values, command-line arguments and running processes. The constructor reads the
 * device registration flag. On "-u" it checks whether any eligible local user is mapped to a value
 * other than "0" or "" under UserMap. On an unregistered device it sends an HTTPS probe whose
 * certificate callback looks for Kaspersky and can show a conflict page. It then looks for another
 * copy of the same executable: in uninstall mode it kills that copy, otherwise it either forwards
 * the first argument over a per-user named pipe or raises that copy's window and ends itself. A
 * copy that keeps running serves that pipe in WorkThreadFunction, and EnumReportApp finds a
 * process's window titled Valtedor through shared static fields.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security.Principal;
using System.Net.Security;
using System.Management;
using System.Runtime.InteropServices;
using System.DirectoryServices;
using System.IO.Pipes;
using System.Threading;

#endregion



namespace TelroTor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region   Variable declarations

        /// <summary>
        /// Set when the first argument contains "Update:" or "ValtedorUptodate:"; it makes a second
        /// launch hand the argument to the running copy and wait for its reply line.
        /// </summary>
        private Boolean updateFlag = false;
        /// <summary>
        /// Set for an "AboutValtedor" argument; after handing the argument over, this process kills
        /// itself instead of waiting for a reply.
        /// </summary>
        private Boolean aboutFlag = false;
        /// <summary>
        /// Set once the "-u" path has passed its filter check; it makes the instance scan kill
        /// other copies and keeps the pipe server thread from starting.
        /// </summary>
        private Boolean uninstallFlag = false;
        /// <summary>
        /// Holds DisplayName values from the Uninstall registry keys, not file paths;
        /// getInstalledSoftwares clears and refills it and OnValidateCertificate reads it. It is
        /// static, so every window shares one list.
        /// </summary>
        private static List<String> exeList = new List<String>();
        /// <summary>
        /// Filled by getUserSIDList with SIDs of eligible local users during the "-u" path; it is
        /// never cleared, so a second fill would append to the first.
        /// </summary>
        private List<String> sidList = new List<String>();
        /// <summary>
        /// Zero stands for the local terminal server in the WTS API.
        /// </summary>
        internal static IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;
        /// <summary>
        /// Info class passed to WTSQuerySessionInformationW; 5 is WTSUserName, so the returned
        /// buffer holds the session's user name as a UTF-16 string.
        /// </summary>
        internal static int WTS_UserName = 5;

        /// <summary>
        /// Called twice in the constructor, once for this process's session and once for each other
        /// copy's session; a false return leaves the user name at its default.
        /// </summary>
        [DllImport("Wtsapi32.dll")]
        public static extern bool WTSQuerySessionInformationW(IntPtr hServer, int SessionId, int WTSInfoClass, out IntPtr ppBuffer, out IntPtr pBytesReturned);

        #endregion

        #region  List All EXEs in computer for logging
        
          /// <summary>
          /// Recursively appends the full path of every .exe under targetDirectory to eList,
          /// listing a folder's own files before its subfolders. An exception while listing one
          /// folder, such as access denied, is swallowed there. That folder's remaining files and
          /// its subtree are then left out, while folders handled by the callers are still listed.
          /// eList is only appended to, never cleared.
          /// </summary>
          public static void ProcessDirectory(string targetDirectory,ref List<String> eList) 
        {
            try
            {

                string[] fileEntries = Directory.GetFiles(targetDirectory, "*.exe");
                foreach (string fileName in fileEntries)
                    eList.Add(fileName);

                string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);
                foreach (string subdirectory in subdirectoryEntries)
                    ProcessDirectory(subdirectory,ref eList);
            }
            catch(Exception e)
            { 
            
            }
        }

        /// <summary>
        /// Rebuilds exeList from the DisplayName of each subkey under both the plain and the
        /// Wow6432Node Uninstall keys of HKLM. Names containing "DefaultTab" are dropped, and a
        /// subkey whose read throws is skipped.
        /// </summary>
        public static void getInstalledSoftwares()
        {
            // Clearing first keeps repeated calls, one per certificate check that finds no
            // Kaspersky issuer, from piling up names.
            exeList.Clear();
            String uninstallRegKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            using (Microsoft.Win32.RegistryKey rk = Registry.LocalMachine.OpenSubKey(uninstallRegKey))
            {
                foreach (String skName in rk.GetSubKeyNames()) //Opening the registry key
                {
                    using (Microsoft.Win32.RegistryKey sk = rk.OpenSubKey(skName))
                    {
                        try
                        {
                            if (sk.GetValue("DisplayName") != null) //if DisplayName value exists
                            {
                                string displayName = sk.GetValue("DisplayName").ToString();
                                if (!displayName.Contains("DefaultTab"))
                                    exeList.Add(displayName);
                            }
                        }
                        catch (Exception ex)
                        { }
                    }
                }
            }
            // The same pass runs over the Wow6432Node view; a program registered in both views
            // appears twice in the list.
            uninstallRegKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            using (Microsoft.Win32.RegistryKey rk = Registry.LocalMachine.OpenSubKey(uninstallRegKey))
            {
                foreach (String skName in rk.GetSubKeyNames()) //Opening the registry key
                {
                    using (Microsoft.Win32.RegistryKey sk = rk.OpenSubKey(skName))
                    {
                        try
                        {
                            if (sk.GetValue("DisplayName") != null) //if DisplayName value exists
                            {
                                string displayName = sk.GetValue("DisplayName").ToString();
                                if (!displayName.Contains("DefaultTab"))
                                    exeList.Add(displayName);
                            }
                        }
                        catch (Exception ex)
                        { }
                    }
                }
            }
        }
        #endregion

        //find string until given position
        public string before(string input, string pos)
        {
            // Returns the text before the first match of pos, or "" when pos is absent;
            // before("Bar, C=US", ",") gives "Bar".
            int index = input.IndexOf(pos);
            if (index == -1)
                return "";
            else
                return input.Substring(0, index);
        }
        //find string after given position
        public string after(string input, string pos)
        {
            // Returns the text after the first match of pos, or "" when it is absent;
            // after("CN=Foo, O=Bar, C=US", "O=") gives "Bar, C=US".
            int index = input.IndexOf(pos);
            if (index == -1)
                return "";
            else
                return input.Substring(index + pos.Length);
        }

        #region Certificate validation callback        
            //The method is called when SSL certificate is validated
        private Boolean OnValidateCertificate(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {

            // Example: for the issuer "CN=Foo CA, O=Foo Inc, C=US", the O= branch sets inst to
            // "Foo Inc" and issuer stays whole. Only an issuer without "O=" is cut down to its CN
            // value, so "CN=Foo CA, C=US" becomes "Foo CA". The Kaspersky test below runs on
            // issuer in either case.
            String issuer = certificate.Issuer.ToString();
            String inst = "";
           
            if (issuer.Contains("O="))
            {
                inst = after(issuer, "O=");
                if (inst.Contains(","))
                    inst = before(inst, ",");
            }
            else if (issuer.Contains("CN="))
            {
                issuer = after(issuer, "CN=");
                if (issuer.Contains(","))
                    issuer = before(issuer, ",");
            }

            // A Kaspersky issuer shows the conflict page at once. Otherwise the installed-software
            // names are scanned, so the page also appears when Kaspersky Internet Security is
            // installed even though the certificate does not name it.
            if (issuer.Contains("Kaspersky"))
            {
                _mainFrame.Source = new Uri("AntivirusConflict.xaml", UriKind.Relative);
            }
            else
            {
                getInstalledSoftwares();
                foreach (var item in exeList)
                {
                    if (item.Contains("Kaspersky Internet Security"))
                    {
                        _mainFrame.Source = new Uri("AntivirusConflict.xaml", UriKind.Relative);
                    }
                }
            }
            // The page switch above does not change the validation result: the connection is
            // accepted only when no SSL policy errors were found.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        #endregion

        /// <summary>
        /// Appends to sidList the SID of every enabled local account of type 512, the normal user
        /// account type, other than Administrator and HomeGroupUser$, taken from a WMI
        /// Win32_UserAccount query. The NetUserEnum pass before it reads level 1 entries into
        /// arrUserInfo and frees the buffer, but the result list comes only from the WMI loop. Any
        /// exception ends the call quietly and keeps the SIDs added so far.
        /// </summary>
        public void getUserSIDList(ref List<string> sidList)
        {
            try
            {
                int dwEntriesRead;
                int dwTotalEntries;
                int dwResumeHandle = 0;

                // Only local accounts are queried; the test in the loop still rechecks
                // LocalAccount.
                ManagementObjectSearcher winUsers = new ManagementObjectSearcher("SELECT * FROM Win32_UserAccount Where LocalAccount = 'true'");
                ManagementObjectCollection collection = winUsers.Get();
                String domain = "";

                IntPtr ptrInfo = IntPtr.Zero;
                // Level 1 with a preferred length of -1 asks for all entries in one buffer;
                // dwEntriesRead then sizes the array.
                int lastError = NetworkAPI.NetUserEnum(null, 1, 0, out ptrInfo, -1, out dwEntriesRead, out dwTotalEntries, out dwResumeHandle);
                NetworkAPI.USER_INFO_1[] arrUserInfo = new NetworkAPI.USER_INFO_1[dwEntriesRead];

                if (dwEntriesRead > 0)
                {
                    IntPtr iter = ptrInfo;
                    for (int i = 0; i < dwEntriesRead; i++)
                    {
                        arrUserInfo[i] = (NetworkAPI.USER_INFO_1)Marshal.PtrToStructure(iter, typeof(NetworkAPI.USER_INFO_1));
                        // Entries lie back to back, so the pointer moves by the marshalled struct
                        // size on each step.
                        iter = IntPtr.Add(iter, Marshal.SizeOf(typeof(NetworkAPI.USER_INFO_1)));
                    }
                    // The buffer is released only when at least one entry was read.
                    NetworkAPI.NetApiBufferFree(ptrInfo);
                }



                foreach (ManagementObject queryObj in collection)
                {
                    WinUser winUser = new WinUser();

                    // Properties are compared as strings, so a missing property makes ToString
                    // throw, and the catch below ends the whole scan.
                    if (((queryObj["Name"].ToString() != "Administrator") && (queryObj["Name"].ToString() != "HomeGroupUser$") && ((queryObj["AccountType"].ToString() == "512")) && ((queryObj["LocalAccount"].ToString() != "False"))) && ((queryObj["Disabled"].ToString() != "True")))
                    {
                        sidList.Add(queryObj["SID"].ToString());
                    }
                    else
                    {
                        if (queryObj["Name"].ToString() == "Administrator")
                            domain = queryObj["Domain"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
            }
        } 

        /// <summary>
        /// The order of steps matters here. Registration is read before the arguments because both
        /// "-u" and the conflict probe depend on it. The flags set while handling arguments then
        /// steer the instance scan that follows.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
           
            //Logging code
            string filename = "TelroTorLog.txt";
            // The log is created only if absent, and later lines are appended. The relative name
            // places it in the current working directory.
            if (!File.Exists(filename))
            {
                string createText = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " TelroTor Starts" + Environment.NewLine;
                File.WriteAllText(filename,createText);
            }

          
            //End logging code
            
            RegistryKey regKeyAppRoot32 = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Valtedor\\DeviceInfo");
            // The Wow6432Node key is read first. The plain key is consulted only when that key is
            // missing, not when it lacks the value. The value must equal "true" exactly, so "True"
            // counts as unregistered.
            bool isDeviceRegistered = false;
            if (regKeyAppRoot32 != null)
            {

                string[] deviceInfo = regKeyAppRoot32.GetValueNames();
                if ((deviceInfo).Contains("DeviceRegistrationStatus"))
                {
                    var value = regKeyAppRoot32.GetValue("DeviceRegistrationStatus").ToString();
                    if (value.Equals("true"))
                        isDeviceRegistered = true;
                    else
                        isDeviceRegistered = false;
                }
                else
                    isDeviceRegistered = false;
            }
            else
            {
                regKeyAppRoot32 = Registry.LocalMachine.OpenSubKey("Software\\Valtedor\\DeviceInfo");
                if (regKeyAppRoot32 != null)
                {
                    string[] deviceInfo = regKeyAppRoot32.GetValueNames();
                    if ((deviceInfo).Contains("DeviceRegistrationStatus"))
                    {
                        var value = regKeyAppRoot32.GetValue("DeviceRegistrationStatus").ToString();
                        if (value.Equals("true"))
                            isDeviceRegistered = true;
                        else
                            isDeviceRegistered = false;
                    }
                    else
                        isDeviceRegistered = false;
                }
                else
                {
                    isDeviceRegistered = false;
                }
            }
            
            

            string[] allArgs = Environment.GetCommandLineArgs();
            // Only the first argument after the executable path is read. "AboutValtedor",
            // "Update:" and "ValtedorUptodate:" match as substrings, while "-u" must match
            // exactly.
            if (allArgs.Length >= 2)
            {
                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss")+ " args > 2 " + Environment.NewLine);
                if (allArgs.ElementAt(1).Contains("AboutValtedor"))
                {
                    _mainFrame.Source = new Uri("AboutPage.xaml", UriKind.Relative);
                    aboutFlag = true;
                }

                if (allArgs.ElementAt(1).Contains("Update:") || allArgs.ElementAt(1).Contains("ValtedorUptodate:"))
                {
                    updateFlag = true;
                }
             
                if (allArgs.ElementAt(1).Equals("-u"))
                {
                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss")+ " -u" + Environment.NewLine);
                    bool isFilterEnabled = true;
                    if (isDeviceRegistered == false)
                    {
                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " no settings" + Environment.NewLine);
                        isFilterEnabled = false;
                    }
                    else
                    {
                        // On a registered device, filtering counts as on only when some eligible
                        // local user's SID is a value name under UserMap whose data is neither "0"
                        // nor "". The first such SID ends the search.
                        isFilterEnabled = false;
                        // As with DeviceInfo, the plain UserMap key is tried only when the
                        // Wow6432Node one is missing.
                        RegistryKey userMapKey = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Valtedor\\UserMap");
                        if (userMapKey != null)
                        {
                            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss")+ " usermap in wow6432" + Environment.NewLine);
                            getUserSIDList(ref sidList);
                            foreach (var item in sidList)
                            {
                                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " entry " + item.ToString() + Environment.NewLine);
                                var valueNames = userMapKey.GetValueNames();
                                if ((valueNames).Contains(item))
                                {
                                    var value = userMapKey.GetValue(item).ToString();
                                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " child id" + value.ToString() + Environment.NewLine);
                                    // A mapping of "0" or "" is passed over. For example, with two
                                    // SIDs mapped to "0" and "17", filtering turns on at the
                                    // second.
                                    if (value.Equals("0") || value.Equals(""))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " filter enabled" + Environment.NewLine);
                                        isFilterEnabled = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " not exist " + item.ToString() + Environment.NewLine);
                                }
                            }
                        }
                        else
                        {
                            userMapKey = Registry.LocalMachine.OpenSubKey("Software\\Valtedor\\UserMap");
                            if (userMapKey != null)
                            {
                                File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " usermap found" + Environment.NewLine);
                                getUserSIDList(ref sidList);
                                foreach (var item in sidList)
                                {
                                    File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " entry " + item.ToString() + Environment.NewLine);
                                    var valueNames = userMapKey.GetValueNames();
                                    if ((valueNames).Contains(item))
                                    {
                                        var value = userMapKey.GetValue(item).ToString();
                                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " child id" + value.ToString() + Environment.NewLine);
                                        if (value.Equals("0") || value.Equals(""))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            isFilterEnabled = true;
                                            File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " filter enabled" + Environment.NewLine);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " not exist " + item.ToString() + Environment.NewLine);
                                    }
                                }
                            }
                        }
                    }
                    // With no filtered user, InitializeCommand and then CheckOutCommand run, and
                    // the application is asked to exit with code 0.
                    if (isFilterEnabled == false)
                    {
                        File.AppendAllText("TelroTorLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " filter not enabled" + Environment.NewLine);
                        InitializeCommand command1 = new InitializeCommand();
                        command1.execute();
                        CheckOutCommand command = new CheckOutCommand();
                        command.execute();
                        Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                        Application.Current.Shutdown(0);
                    }
                    

                    // From here on the run counts as uninstall: the instance scan below kills
                    // other copies, and no pipe server is started.
                    uninstallFlag = true;
                    ValtedorMainWindow.Activate();
                    ValtedorMainWindow.Topmost = true;  // important

                }
            }
            // The certificate probe runs only on an unregistered device, never for "-u", and
            // always when there are no arguments.
            Boolean checkConflict = false;
            if(isDeviceRegistered == false)
            {
                if (allArgs.Length >= 2)
                {
                    if (allArgs.ElementAt(1).Equals("-u") == false)
                    {
                        checkConflict = true;
                    }
                }
                else
                    checkConflict = true;
            }
            if (checkConflict == true)
            {
                try
                {
                    var existingCallback = ServicePointManager.ServerCertificateValidationCallback;
                    // The callback is installed process-wide before the request so that
                    // OnValidateCertificate sees the certificate the HTTPS connection presents. A
                    // failed or rejected request is swallowed by the catch.
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnValidateCertificate);
                    string url = "https://www.google.com";
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "GET";
                    request.UserAgent = "Mozilla/5.0 (Windows NT 6.2; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/46.0.2490.71 Safari/537.36";

                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                }
                catch (Exception e)
                {
                }
            }


            Process currentProc = Process.GetCurrentProcess();
            string otherUserName = " ";
            String currentProc_UserName = " ";
            IntPtr userNamePtr;
            IntPtr bytesReturned;
            // If the query fails, the name stays " " and the pipe name built from it becomes "
            // _ValtedorPipe".
            if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE, currentProc.SessionId, WTS_UserName, out userNamePtr, out bytesReturned))
            {
                currentProc_UserName = Marshal.PtrToStringUni(userNamePtr);
            }
            Process[] theProcs = Process.GetProcesses();
            foreach (Process proc in theProcs)
            {
                // Another instance needs this process name, a different id and the same executable
                // path. Another user's process may deny reading its path; it is no instance of ours.
                if (proc.ProcessName.Equals(currentProc.ProcessName))
                {
                    string procFileName = null;
                    try
                    {
                        procFileName = proc.MainModule.FileName;
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                    }
                    if ((proc.Id != currentProc.Id) && (procFileName == currentProc.MainModule.FileName))
                    {
                        // In uninstall mode every other copy of this executable is killed,
                        // whichever user owns it.
                        if (uninstallFlag == true)
                            proc.Kill();
                        else
                        {
                            IntPtr otherUserNamePtr;
                            IntPtr otherBytesReturned;
                            Boolean userFlag = false;
                            // When the other session's user cannot be read, userFlag stays false
                            // and the copy is treated as belonging to this user.
                            if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE, proc.SessionId, WTS_UserName, out otherUserNamePtr, out otherBytesReturned))
                            {
                                otherUserName = Marshal.PtrToStringUni(otherUserNamePtr);
                                userFlag = true;
                            }

                            if (userFlag == true)
                            {
                                if (otherUserName.Equals(currentProc_UserName) == false)
                                {
                                    continue;
                                }
                            }
                            // In this branch uninstallFlag is always false, so only aboutFlag or
                            // updateFlag choose the pipe hand-off over raising the other window.
                            if (((aboutFlag == true) || (updateFlag == true)) || (uninstallFlag == true))
                            {
                                // The name must be built as in WorkThreadFunction, user name plus
                                // "_ValtedorPipe", so a user's copies reach only that user's
                                // server; the client connects on the local machine.
                                string pipeName = currentProc_UserName + "_ValtedorPipe";
                                NamedPipeClientStream pipeClient = new NamedPipeClientStream(pipeName);
                                // When no listener answers, that process is no running instance to
                                // hand over to.
                                try
                                {
                                    pipeClient.Connect(5000);
                                }
                                catch (TimeoutException)
                                {
                                    continue;
                                }
                                System.IO.StreamWriter sw = new System.IO.StreamWriter(pipeClient);
                                    // Only the first argument is sent, as one line, and the server
                                    // matches it by substring.
                                    sw.WriteLine(allArgs.ElementAt(1));
                                sw.Flush();
                                if (aboutFlag == true)
                                {
                                    // After an About hand-off the running copy shows the page
                                    // itself, so this launch ends without waiting for a reply.
                                    currentProc.Kill();
                                }
                                else
                                {
                                    System.IO.StreamReader sr = new System.IO.StreamReader(pipeClient);
                                    // For Update the client blocks until the server writes its
                                    // closing line or the pipe ends; the reply text is not used.
                                    string temp = sr.ReadLine();
                                }
                                pipeClient.Close();
                            }
                            else
                            {
                                // These steps must run in this order: ValtedorProcess tells Report
                                // which process to match, EnumWindows fills Handle, and Handle is
                                // read afterwards. If no window matches, Handle keeps its earlier
                                // value, which is IntPtr.Zero on first use.
                                EnumReportApp.ValtedorProcess = proc.Id;
                                CallBack myCallBack = new CallBack(EnumReportApp.Report);
                                EnumReportApp.EnumWindows(myCallBack, 0);
                                IntPtr windowHandle = EnumReportApp.Handle;
                                // 1 is SW_SHOWNORMAL, which restores a minimized window before it
                                // is brought to the front; this copy then ends itself.
                                WinApi.ShowWindow(windowHandle, 1);
                                WinApi.SetForegroundWindow(windowHandle);
                                currentProc.Kill();
                            }
                        }
                    }
                }
            }

            // Background status lets the process exit without waiting on the thread blocked in
            // WaitForConnection.
            if (uninstallFlag == false)
            {
                Thread MyWorkThread = new Thread(() => WorkThreadFunction(currentProc_UserName));
                MyWorkThread.IsBackground = true;
                MyWorkThread.Start();
            }

          
            // Image paths come from the application folder, so they do not depend on the working
            // directory that the log uses.
            string valtedorMinimizeImagePath = AppDomain.CurrentDomain.BaseDirectory + @"Images\valtedor-4.png";
            minimizeImage.Source = new BitmapImage(new Uri(valtedorMinimizeImagePath));
            string valtedorCloseImagePath = AppDomain.CurrentDomain.BaseDirectory + @"Images\valtedor-7.png";
            closeImage.Source = new BitmapImage(new Uri(valtedorCloseImagePath));
        }

        #region  Close/Minimize
        /// <summary>
        /// Close actions
        /// </summary>
        private void Right_button_close_click(object sender, MouseButtonEventArgs e)
        {
            // The exit code depends only on the first argument: "-u" exits with -1 and anything
            // else with 0.
            String[] allArgs = Environment.GetCommandLineArgs();
            if (allArgs.Length >= 2)
            {
                // An "-i" run starts SynoTec.exe from the application folder before
                // exiting.
                if (allArgs.ElementAt(1).Equals("-i"))
                {
                    String synoTecPath = AppDomain.CurrentDomain.BaseDirectory + @"SynoTec.exe";
                    ProcessStartInfo processInfo = new ProcessStartInfo();
                    processInfo.FileName = synoTecPath;
                    processInfo.UseShellExecute = false;
                    Process.Start(processInfo);
                    Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                    Application.Current.Shutdown(0);
                }
                // Control still reaches this test after the "-i" branch; since "-i" is not "-u",
                // Shutdown(0) is called a second time.
                if (allArgs.ElementAt(1).Equals("-u"))
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                    Application.Current.Shutdown(-1);

                }
                else
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                    Application.Current.Shutdown(0);
                }
            }
            else
            {
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                Application.Current.Shutdown(0);
            }
        }

        /// <summary>
        /// Performs the same steps as Right_button_close_click for the other close control, so a
        /// change to one belongs in both.
        /// </summary>
        private void Left_button_close_down(object sender, MouseButtonEventArgs e)
        {
            String[] allArgs = Environment.GetCommandLineArgs();
            if (allArgs.Length >= 2)
            {
                if (allArgs.ElementAt(1).Equals("-i"))
                {
                    String synoTecPath = AppDomain.CurrentDomain.BaseDirectory + @"SynoTec.exe";
                    ProcessStartInfo processInfo = new ProcessStartInfo();
                    processInfo.FileName = synoTecPath;
                    processInfo.UseShellExecute = false;
                    Process.Start(processInfo);
                    Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                    Application.Current.Shutdown(0);
                }
                if (allArgs.ElementAt(1).Equals("-u"))
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                    Application.Current.Shutdown(-1);

                }
                else
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                    Application.Current.Shutdown(0);
                }
            }
            else
            {
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                Application.Current.Shutdown(0);
            }
        }
        /// <summary>
        /// Minimize actions
        /// </summary>
        private void Right_button_minimize_click(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Left_button_minimize_down(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        #endregion

        /// <summary>
        /// Enabling Drag Feature in Window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is down, which is why it is called
            // from this handler.
            DragMove();
        }
    
        /// <summary>
        /// called when window app receive request message from other app
        /// </summary>
        /// <param name="userName">user name of local user</param>
        public void WorkThreadFunction(string userName)
        {

            // Serves the pipe that launches of the same user connect to, one client at a time. An
            // "AboutValtedor" line switches the frame to the About page on the UI thread, raises
            // this process's window and drops the client, so the loop waits for the next one. An
            // update or uninstall line gets one reply line and then ends this process. An
            // IOException ends the loop and closes the pipe, after which no further hand-offs are
            // served.
            string pipename = userName + "_ValtedorPipe";
            
            NamedPipeServerStream pipeServer = new NamedPipeServerStream(pipename, PipeDirection.InOut);
            // The first connection is awaited before the loop; later ones are awaited inside it
            // after a Disconnect.
            pipeServer.WaitForConnection();
            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(pipeServer);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(pipeServer);

                while (true)
                {
                    if (pipeServer.IsConnected)
                    {

                        string item = sr.ReadLine();

                        if (item.Contains("AboutValtedor"))
                        {
                            // The frame belongs to the UI thread, so navigation is marshalled
                            // through the Dispatcher; Invoke waits for it before the window is
                            // raised.
                            this.Dispatcher.Invoke(
                              new Action(
                                  delegate ()
                                  {
                                      _mainFrame.Source = new Uri("AboutPage.xaml", UriKind.Relative);
                                  }
                            ));
                            Process currentProc = Process.GetCurrentProcess();
                            // Uses the same EnumWindows lookup as the constructor, here to find
                            // this process's own window.
                            EnumReportApp.ValtedorProcess = currentProc.Id;
                            CallBack myCallBack = new CallBack(EnumReportApp.Report);
                            EnumReportApp.EnumWindows(myCallBack, 0);
                            IntPtr windowHandle = EnumReportApp.Handle;
                            WinApi.ShowWindow(windowHandle, 1);
                            WinApi.SetForegroundWindow(windowHandle);
                            pipeServer.Disconnect();
                        }
                        // The test matches substrings, so any line containing "-u" also ends this
                        // process; the client of an Update launch is waiting for the reply line
                        // written here.
                        if ((item.Contains("Update:") || item.Contains("ValtedorUptodate:")) || item.Contains("-u"))
                        {
                            sw.WriteLine("PipeServer going to be closed");
                            pipeServer.Disconnect();
                            pipeServer.Dispose();
                            pipeServer.Close();
                            Process currentProc = Process.GetCurrentProcess();
                            currentProc.Kill();
                        }
                    }
                    else
                    {
                        pipeServer.WaitForConnection();
                    }
                }
            }
            catch(IOException e)
            {

            }
            // Reached only after an IOException breaks the loop.
            pipeServer.Close();


        }
    }
}

namespace TelroTor
{ 
    /// <summary>
    /// Finds a top-level window of one process by its title. Callers set ValtedorProcess, call
    /// EnumWindows with Report, and then read Handle. Both fields are static and shared by every
    /// caller.
    /// </summary>
    public class EnumReportApp
    {
        public static int ValtedorProcess;
        public static IntPtr Handle;
        [DllImport("user32")]
        public static extern int EnumWindows(CallBack x, int y);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern Int32 GetWindowThreadProcessId(IntPtr hwnd, out int ID);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int GetWindowText(IntPtr hwnd, out string str, int maxcount);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder strText, int maxCount);
            /// <summary>
            /// EnumReportApp
            /// </summary>
            /// <param name="hwnd"></param>
            /// <param name="lParam"></param>
        public static bool Report(IntPtr hwnd, int lParam)
        {
            // GetWindowTextLength gives the length without the terminator. For example, "Valtedor"
            // yields 8, so the builder gets capacity 9 and the copied title fits.
            int getlen = GetWindowTextLength(hwnd);
            int ID;
            if (getlen > 0)
            {
                var builder = new StringBuilder(getlen + 1);
                GetWindowText(hwnd, builder, builder.Capacity);
                var text = builder.ToString();
                // The title must match Title="Valtedor" in MainWindow.xaml exactly; renaming the
                // window breaks the lookup of an existing instance's window.
                if (text.Equals("Valtedor"))
                {
                    GetWindowThreadProcessId(hwnd, out ID);

                    // Returning false stops EnumWindows at the first match. Returning true keeps
                    // the enumeration going, so windows without a title or with another title are
                    // passed over.
                    if (ID == ValtedorProcess)
                    {
                        Handle = hwnd;
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
