/*
 * Main window of the app. At start-up it reads the device registration state from the registry,
 * acts on the first command-line argument, and keeps one instance per Windows user running. If
 * another instance of the same user is running, this launch either passes its argument over a
 * named pipe named after the user or brings that instance's window forward, and then ends itself.
 * Unless it is uninstalling, a background thread serves the same pipe so later launches can switch
 * the page or end this instance. The close buttons turn the argument into an exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set when args[1] carries an update marker. Start-up then forwards the argument to a
        /// running instance and waits for its reply.
        /// </summary>
        bool updateFlag = false;
        /// <summary>
        /// Set when args[1] asks for the About or Dashboard page. Start-up forwards that request to
        /// a running instance and then ends this process.
        /// </summary>
        bool pageFlag = false;
        /// <summary>
        /// Holds the display names of installed programs. getInstalledSoftwares refills it and
        /// OnValidateCertificate reads it. Being static, it is shared by every MainWindow.
        /// </summary>
        static List<string> exeList = new List<string>();
        /// <summary>
        /// Set on the -u path. Other instances are then killed instead of contacted, and no pipe
        /// server is started.
        /// </summary>
        bool uninstallFlag = false;
        /// <summary>
        /// Both values are passed to WTSQuerySessionInformationW. The zero handle selects the local
        /// server and WTS_UserName selects the session's user name.
        /// </summary>
        internal static System.IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;
        internal static int WTS_UserName = 5;
        /// <summary>
        /// getUserSIDList appends to this list without clearing it first.
        /// </summary>
        List<string> sidList = new List<string>();

        /// <summary>
        /// On success ppBuffer points to a Unicode string, which the callers read with
        /// Marshal.PtrToStringUni.
        /// </summary>
        [DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformationW")]
        public static extern bool WTSQuerySessionInformationW
                   (IntPtr hServer, int SessionId,
                   int WTSInfoClass, out IntPtr ppBuffer,
                   out IntPtr pBytesReturned);
        /// <summary>
        /// Walks the tree depth-first, adding the full path of each .exe in a folder and then
        /// recursing into each subfolder. An exception, such as access denied, ends the walk of
        /// that one folder silently. Paths already added stay in the list.
        /// </summary>
        public static void ProcessDirectory(string targetDirectory, ref List<string> eList)
        {
            try
            {
                string[] f = { };
                f = Directory.GetFiles(targetDirectory, "*.exe");
                foreach (string F in f)
                {
                    eList.Add(F);
                }

                string[] d = { };
                d = Directory.GetDirectories(targetDirectory);
                foreach (string D in d)
                {
                    ProcessDirectory(D, ref eList);
                }
            }
            catch (Exception ex) { }
        }


        /// <summary>
        /// Rebuilds exeList from the DisplayName values under the machine-wide Uninstall keys,
        /// first the native view and then Wow6432Node, so a program listed in both appears twice.
        /// Entries without a DisplayName, and names containing "DefaultTab", are left out. A
        /// failure while reading one subkey skips only that subkey.
        /// </summary>
        public static void getInstalledSoftwares()
        {
            exeList.Clear();
            string registryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryKey))
            {
                foreach (String keyName in key.GetSubKeyNames())
                {
                    using (RegistryKey subkey = key.OpenSubKey(keyName))
                    {
                        try
                        {
                            if (subkey.GetValue("DisplayName") != null)
                            {
                                string displayName = subkey.GetValue("DisplayName").ToString();
                                if(!displayName.Contains("DefaultTab"))
                                    exeList.Add(displayName);
                            }
                        }
                        catch (Exception e) { }
                    }
                }
            }

            registryKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryKey))
            {
                foreach (String keyName in key.GetSubKeyNames())
                {
                    using (RegistryKey subkey = key.OpenSubKey(keyName))
                    {
                        try
                        {
                            if (subkey.GetValue("DisplayName") != null)
                            {
                                string displayName = subkey.GetValue("DisplayName").ToString();
                                if (!displayName.Contains("DefaultTab"))
                                    exeList.Add(displayName);
                            }
                        }
                        catch (Exception e) { }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text before the first occurrence of pos, or an empty string when pos is
        /// absent. For example, before("Acme, C=US", ",") gives "Acme".
        /// </summary>
        public string before(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1) return "";

            return input.Substring(0, index);
        }

        /// <summary>
        /// Returns the text after the first occurrence of pos, or an empty string when it is
        /// absent. For example, after("CN=Root, O=Acme, C=US", "O=") gives "Acme, C=US", which the
        /// caller then cuts at the comma.
        /// </summary>
        public string after(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1) return "";

            return input.Substring(index + pos.Length);
        }

        /// <summary>
        /// Installed as the process-wide server certificate callback for the probe request in the
        /// constructor. It shows AntivirusConflict.xaml when the issuer mentions Kaspersky, or
        /// otherwise when an installed program's name contains "Kaspersky Internet Security".
        /// Either way, the certificate is accepted only when sslPolicyErrors is None.
        /// </summary>
        private bool OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            string issuer = certificate.Issuer;
            string organisation = "";
            if (issuer.Contains("O="))
            {
                organisation = after(issuer, "O=");
                if (organisation.Contains(","))
                    organisation = before(organisation, ",");
            }
            else if (issuer.Contains("CN="))
            {
                issuer = after(issuer, "CN=");
                if (issuer.Contains(","))
                    issuer = before(issuer, ",");
            }
            // The test is made on issuer. When the issuer has O=, issuer still holds the whole
            // string, and only organisation holds the organization.
            if (issuer.Contains("Kaspersky"))
            {
                // Switching the page has no effect on the value returned below.
                _mainFrame.Source = new Uri("AntivirusConflict.xaml", UriKind.Relative);
            }
            else
            {
                getInstalledSoftwares();
                // There is no break, so each matching entry sets the same page again.
                foreach(string e in exeList)
                {
                    if (e.Contains("Kaspersky Internet Security"))
                    {
                        _mainFrame.Source = new Uri("AntivirusConflict.xaml", UriKind.Relative);
                    }
                }
            }
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Appends to sidList the SID of each WMI user account that is local, enabled, has
        /// AccountType 512, and is not Administrator or HomeGroupUser$. Any exception, including
        /// one from the NetUserEnum step, ends the collection silently and keeps the SIDs added so
        /// far.
        /// </summary>
        public void getUserSIDList(ref List<string> sidList)
        {
            try
            {
                ManagementObjectSearcher search = new ManagementObjectSearcher("SELECT * FROM Win32_UserAccount Where LocalAccount = 'true'");
                ManagementObjectCollection list = search.Get();
                string domainname = "";

                // load information for entries that match the specified level
                int resumeHandle = 0;
                int entriesRead, totalEntries;
                IntPtr buffer;

                // Level 1 with a preferred maximum length of -1 asks for all entries in one
                // buffer. The entries are copied out one struct at a time, and then the buffer is
                // freed.
                NetworkAPI.NetUserEnum(null, 1, 0, out buffer, -1, out entriesRead, out totalEntries, out resumeHandle);
                NetworkAPI.USER_INFO_1[] users = new NetworkAPI.USER_INFO_1[entriesRead];
                if (entriesRead > 0)
                {
                    IntPtr iter = buffer;
                    for (int i = 0; i < entriesRead; i++)
                    {
                        users[i] = (NetworkAPI.USER_INFO_1)Marshal.PtrToStructure(iter, typeof(NetworkAPI.USER_INFO_1));
                        // The pointer advances by the managed size of USER_INFO_1, which must
                        // match the native layout for each copy to start on a record boundary.
                        iter = IntPtr.Add(iter, Marshal.SizeOf(typeof(NetworkAPI.USER_INFO_1)));
                    }
                    NetworkAPI.NetApiBufferFree(buffer);
                }


                foreach (ManagementObject mediaitem in list)
                {
                    WinUser w = new WinUser();
                    // An account is kept only when every test passes. For example, a local account
                    // named "child" with AccountType 512 is still skipped when Disabled is "True".
                    if (mediaitem["Name"].ToString() == "Administrator" ||
                        mediaitem["Name"].ToString() == "HomeGroupUser$" ||
                        mediaitem["AccountType"].ToString() != "512" ||
                        mediaitem["LocalAccount"].ToString() == "False" ||
                        mediaitem["Disabled"].ToString() == "True")
                    {
                        if (mediaitem["Name"].ToString() == "Administrator")
                            domainname = mediaitem["Domain"].ToString();
                        continue;
                    }
                    else
                    {
                        sidList.Add(mediaitem["SID"].ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public MainWindow()
        {

            InitializeComponent();

            // The log path is relative to the current directory, not the app folder. The start
            // line is written only when the file does not exist yet, and later lines are appended.
            string path = "WeldaRelLog.txt";


            if (!File.Exists(path))
            {

                string createText = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " WeldaRel Starts" + Environment.NewLine;
                File.WriteAllText(path, createText);
            }

            // Registration is read from the Wow6432Node path first, and from the native path only
            // when that key is missing. In both places only the exact string "true" counts as
            // registered. A missing key or value means unregistered.
            RegistryKey deviceInfoKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Galbera\DeviceInfo");
            bool deviceRegistered = false;


            if (deviceInfoKey != null)
            {
                string[] strArr = deviceInfoKey.GetValueNames();

                if (strArr.Contains("DeviceRegistrationStatus"))
                {

                    String registrationStatus = deviceInfoKey.GetValue("DeviceRegistrationStatus").ToString();

                    if (registrationStatus.Equals("true"))
                        deviceRegistered = true;
                    else
                        deviceRegistered = false;
                }
                else
                    deviceRegistered = false;
            }
            else
            {
                deviceInfoKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Galbera\DeviceInfo");

                if (deviceInfoKey != null)
                {
                    string[] strArr = deviceInfoKey.GetValueNames();

                    if (strArr.Contains("DeviceRegistrationStatus"))
                    {

                        String registrationStatus = deviceInfoKey.GetValue("DeviceRegistrationStatus").ToString();

                        if (registrationStatus.Equals("true"))
                            deviceRegistered = true;
                        else
                            deviceRegistered = false;
                    }
                    else
                        deviceRegistered = false;
                }
                else
                {
                    deviceRegistered = false;
                }
            }

            // args[0] is the program path, so args[1] is the first real argument. Each check below
            // is independent, so one argument can set more than one flag.
            string[] args = Environment.GetCommandLineArgs();

            if (!(args.Length < 2))
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " args > 2 " + Environment.NewLine);

                if (args.ElementAt(1).Contains("AboutGalbera"))
                {
                    _mainFrame.Source = new Uri("AboutPage.xaml", UriKind.Relative);
                    pageFlag = true;
                }

                if (args.ElementAt(1).Contains("Dashboard"))
                {
                    _mainFrame.Source = new Uri("Dashboard.xaml", UriKind.Relative);
                    pageFlag = true;
                }
                if (args.ElementAt(1).Contains("Update:") || args.ElementAt(1).Contains("GalberaUptodate:"))
                {
                    updateFlag = true;
                }
                // Uninstall handling. On a registered device, the filter counts as enabled only
                // when some local user's SID maps in UserMap to a child id other than "0" or
                // empty.
                if (args.ElementAt(1).Equals("-u"))
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " -u" + Environment.NewLine);

                    bool isFilterEnabled = true;

                    if (deviceRegistered == false)
                    {
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " no settings" + Environment.NewLine);

                        isFilterEnabled = false;
                    }
                    else
                    {
                        // Starts false, so a missing or empty UserMap leads to the uninstall steps
                        // further down.
                        isFilterEnabled = false;
                        RegistryKey userMapKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Galbera\UserMap");
                        if (userMapKey != null)
                        {
                            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " usermap in wow6432" + Environment.NewLine);

                            getUserSIDList(ref sidList);
                            foreach (string sid in sidList)
                            {
                                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " entry " + sid + Environment.NewLine);

                                // The value names are read again for each SID. A SID that is not
                                // among them is only logged.
                                string[] strArr = userMapKey.GetValueNames();

                                if (strArr.Contains(sid))
                                {
                                    String childId = userMapKey.GetValue(sid).ToString();
                                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " child id" + childId + Environment.NewLine);

                                    // A child id of "0" or empty means that user has no mapping,
                                    // so the search goes on. The first other id ends the search.
                                    if (childId.Equals("0") || childId.Equals(""))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " filter enabled" + Environment.NewLine);

                                        isFilterEnabled = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " not exist " + sid + Environment.NewLine);
                                }
                            }
                        }
                        else
                        {
                            // Runs the same search against the native-view UserMap key, used only
                            // when the Wow6432Node key is missing.
                            userMapKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Galbera\UserMap");
                            if (userMapKey != null)
                            {
                                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " usermap found" + Environment.NewLine);

                                getUserSIDList(ref sidList);
                                foreach (string sid in sidList)
                                {
                                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " entry " + sid + Environment.NewLine);
                                    string[] strArr = userMapKey.GetValueNames();

                                    if (strArr.Contains(sid))
                                    {
                                        String childId = userMapKey.GetValue(sid).ToString();
                                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " child id" + childId + Environment.NewLine);

                                        if (childId.Equals("0") || childId.Equals(""))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            isFilterEnabled = true;
                                            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " filter enabled" + Environment.NewLine);

                                            break;
                                        }
                                    }
                                    else
                                    {
                                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " not exist " + sid + Environment.NewLine);
                                    }
                                }
                            }
                        }
                    }
                    // When no user is mapped, InitializeCommand and then CheckOutCommand run, and
                    // the app is asked to shut down with code 0. OnExplicitShutdown makes that
                    // Shutdown call, not the closing of windows, end the app.
                    if (isFilterEnabled == false)
                    {
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " filter not enabled" + Environment.NewLine);

                        InitializeCommand initCmd = new InitializeCommand();
                        initCmd.execute();

                        CheckOutCommand chkOutCmd = new CheckOutCommand();
                        chkOutCmd.execute();

                        Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                        Application.Current.Shutdown(0);
                    }
                    // Reached whether or not shutdown was requested. Marks this run as the
                    // uninstall instance and raises the window above others.
                    uninstallFlag = true;
                    ValtedorMainWindow.Activate();
                    ValtedorMainWindow.Topmost = true;
                }
            }
            // The probe request runs only on an unregistered device, and never for -u. It does run
            // with no argument or with any other argument.
            bool _executeFlag = false;
            if (!deviceRegistered)
            {
                if (!(args.Length < 2))
                {
                    if (!args.ElementAt(1).Equals("-u"))
                    {
                        _executeFlag = true;
                    }
                }
                else
                {
                    _executeFlag = true;
                }
            }
            if (_executeFlag == true)
            {
                try
                {
                    // The earlier callback is kept in tmp, and the new one stays installed for the
                    // rest of the process. The request only serves to trigger
                    // OnValidateCertificate during a real TLS handshake. Its response is not read,
                    // and any failure is ignored.
                    RemoteCertificateValidationCallback tmp = ServicePointManager.ServerCertificateValidationCallback;
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnValidateCertificate);
                    String xurl = "https://www.google.com";
                    HttpWebRequest _xrequest = (HttpWebRequest)WebRequest.Create(xurl);

                    _xrequest.Method = "GET";
                    _xrequest.UserAgent =
                                "Mozilla/5.0 (Windows NT 6.2; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/46.0.2490.71 Safari/537.36";

                    HttpWebResponse _xresponse = (HttpWebResponse)_xrequest.GetResponse();
                }
                catch (Exception)
                {
                }
            }

            // Identify current process and session...
            Process currentProcess = Process.GetCurrentProcess();
            // Both user names start as a single space, which stays in place if the WTS query
            // fails.
            String currentProc_UserName = " ";

            IntPtr pReturnValue;
            IntPtr pBytesReturned;
            String processUserName = " ";
            if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE,
                    currentProcess.SessionId, WTS_UserName,
                    out pReturnValue, out pBytesReturned))
            {
                currentProc_UserName = Marshal.PtrToStringUni(pReturnValue);
            }

            // Now find other possible running processes...
            foreach (Process processByID in Process.GetProcesses())
            {
                if (processByID.ProcessName.Equals(currentProcess.ProcessName))
                {
                    if (processByID.Id == currentProcess.Id)
                    {
                        continue;
                    }

                    if (uninstallFlag)
                    {
                        processByID.Kill();
                        continue;
                    }
                    bool processSessionRetrieved = false;
                    if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE,
                        processByID.SessionId, WTS_UserName,
                        out pReturnValue, out pBytesReturned))
                    {
                        processUserName = Marshal.PtrToStringUni(pReturnValue);
                        processSessionRetrieved = true;
                    }

                    // A failed user lookup counts as the same user, so that process is contacted
                    // rather than skipped.
                    if (processSessionRetrieved &&
                         !processUserName.Equals(currentProc_UserName))
                    {
                        continue;
                    }
                    else
                    {
                        // uninstallFlag is always false at this point, because that case continued
                        // above.
                        if (pageFlag || updateFlag || uninstallFlag)
                        {
                            // The name is built from this process's user, the same way
                            // WorkThreadFunction builds the name it serves, so only instances of
                            // one user reach each other.
                            string pipeName = currentProc_UserName + "_GalberaPipe";
                            var pipeClient = new NamedPipeClientStream(pipeName);

                            // Wait for connection to the pipe. When no listener answers, that process
                            // is no running instance to hand over to.
                            try
                            {
                                pipeClient.Connect(5000);
                            }
                            catch (TimeoutException)
                            {
                                continue;
                            }
                            var sw = new StreamWriter(pipeClient);
                            // Sends the raw first argument as one line. The server matches it by
                            // substring.
                            sw.WriteLine(args.ElementAt(1));
                            sw.Flush();

                            // A page request needs no answer, so this launch ends at once. An
                            // update request blocks in ReadLine until the server writes a line or
                            // the pipe closes.
                            if (pageFlag == true)
                            {
                                currentProcess.Kill();                                
                            }
                            else
                            {
                                var sr = new StreamReader(pipeClient);
                                // Wait for the response from pipe server
                                sr.ReadLine();
                            }
                            pipeClient.Close();
                        }
                        else
                        {
                            // With no flag set, the running instance's "Galbera" window is found
                            // by its process id, shown with command 1 and brought to the front,
                            // and then this duplicate launch kills itself.
                            EnumReportApp.ValtedorProcess = processByID.Id;
                            CallBack myCallBack = new CallBack(EnumReportApp.Report);
                            EnumReportApp.EnumWindows(myCallBack, 0);
                            IntPtr proc = EnumReportApp.Handle;
                            WinApi.ShowWindow(proc, 1);
                            WinApi.SetForegroundWindow(proc);
                            currentProcess.Kill();
                        }
                    }
                }
            }

            // The pipe server runs on a background thread, so it does not keep the process alive
            // once the app shuts down.
            if (!uninstallFlag)
            {
                ThreadStart _worker = delegate { WorkThreadFunction(currentProc_UserName); };
                new Thread(_worker) { IsBackground = true }.Start();
            }
            // The button images are loaded from the Images folder under the app's base directory,
            // independent of the current directory used for the log.
            string minimg = AppDomain.CurrentDomain.BaseDirectory + "Images\\galbera-4.png";
            minimizeImage.Source = new BitmapImage(new Uri(minimg));

            string closeimg = AppDomain.CurrentDomain.BaseDirectory + "Images\\galbera-7.png";
            closeImage.Source = new BitmapImage(new Uri(closeimg));

        }

        /// <summary>
        /// The exit code follows args[1]. -u exits with -1, and -i first starts
        /// GalberaNotifier.exe. Any other argument matching nothing leaves the app running.
        /// </summary>
        private void Right_button_close_click(object sender, MouseButtonEventArgs e)
        {
            string[] args = Environment.GetCommandLineArgs();
            if (!(args.Length < 2))
            {

                if (args.ElementAt(1).Equals("-i"))
                {
                    string path = AppDomain.CurrentDomain.BaseDirectory + "GalberaNotifier.exe";
                    Process.Start(new ProcessStartInfo { FileName = path, UseShellExecute = false });
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    Application.Current.Shutdown(0);
                }

                if (args.ElementAt(1).Equals("-u"))
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    Application.Current.Shutdown(-1);
                }

                // Update, About and Dashboard launches all close with exit code 0.
                if (args.ElementAt(1).Contains("Update:") || args.ElementAt(1).Contains("GalberaUptodate:"))
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    Application.Current.Shutdown(0);
                }
                if (args.ElementAt(1).Contains("AboutGalbera"))
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    Application.Current.Shutdown(0);
                }
                if (args.ElementAt(1).Contains("Dashboard"))
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    Application.Current.Shutdown(0);
                }
            }
            else
            {
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Application.Current.Shutdown(0);
            }
        }

        /// <summary>
        /// Repeats Right_button_close_click check for check, so any change to the exit rules must
        /// be made in both handlers.
        /// </summary>
        private void Left_button_close_down(object sender, MouseButtonEventArgs e)
        {
            string[] args = Environment.GetCommandLineArgs();
            if (!(args.Length < 2))
            {
                if (args.ElementAt(1).Equals("-i"))
                {
                    string path = AppDomain.CurrentDomain.BaseDirectory + "GalberaNotifier.exe";
                    Process.Start(new ProcessStartInfo { FileName = path, UseShellExecute = false });
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    Application.Current.Shutdown(0);
                }

                if (args.ElementAt(1).Equals("-u"))
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    Application.Current.Shutdown(-1);
                }

                if (args.ElementAt(1).Contains("Update:") || args.ElementAt(1).Contains("GalberaUptodate:"))
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    Application.Current.Shutdown(0);
                }
                if (args.ElementAt(1).Contains("AboutGalbera"))
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    Application.Current.Shutdown(0);
                }
                if (args.ElementAt(1).Contains("Dashboard"))
                {
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    Application.Current.Shutdown(0);
                }
            }
            else
            {
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Application.Current.Shutdown(0);
            }
        }

        private void Right_button_minimize_click(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Left_button_minimize_down(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Lets the user move the window by dragging. DragMove needs the left button held down,
        /// which is the case during this event.
        /// </summary>
        private void WindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Serves the user's pipe on a background thread, one client at a time, acting on each line
        /// it reads by substring. About and Dashboard requests switch the page through
        /// Dispatcher.Invoke, because _mainFrame belongs to the UI thread, then raise this
        /// process's "Galbera" window and disconnect, and the loop waits for the next client. An
        /// update or -u line gets one reply, and then this process kills itself. An IOException
        /// ends the loop and closes the pipe.
        /// </summary>
        public void WorkThreadFunction(String userName)
        {
            string pipeName = userName + "_GalberaPipe";
            // With the constructor's defaults, only one server instance can exist for this name at
            // a time.
            var pipeServer =
                new NamedPipeServerStream(pipeName, PipeDirection.InOut);

            System.Diagnostics.Debug.WriteLine("Waiting for client connection...");
            pipeServer.WaitForConnection();

            {
                try
                {
                    var sr = new StreamReader(pipeServer);
                    var sw = new StreamWriter(pipeServer);

                    while (true)
                    {
                        if (pipeServer.IsConnected)
                        {
                            // Read client's request from StreamReader
                            var line = sr.ReadLine();

                            // The checks are independent, so a line holding several markers runs
                            // each matching branch in turn.
                            if (line.Contains("AboutGalbera"))
                            {
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    _mainFrame.Source = new Uri("AboutPage.xaml", UriKind.Relative);
                                }));

                                Process currentProcess = Process.GetCurrentProcess();
                                // Uses this process's own id, so the search finds and raises this
                                // instance's window.
                                EnumReportApp.ValtedorProcess = currentProcess.Id;
                                CallBack myCallBack = new CallBack(EnumReportApp.Report);
                                EnumReportApp.EnumWindows(myCallBack, 0);
                                IntPtr proc = EnumReportApp.Handle;
                                WinApi.ShowWindow(proc, 1);
                                WinApi.SetForegroundWindow(proc);
                                pipeServer.Disconnect();
                            }

                            if (line.Contains("Dashboard"))
                            {
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    _mainFrame.Source = new Uri("Dashboard.xaml", UriKind.Relative);
                                }));

                                Process currentProcess = Process.GetCurrentProcess();
                                EnumReportApp.ValtedorProcess = currentProcess.Id;
                                CallBack myCallBack = new CallBack(EnumReportApp.Report);
                                EnumReportApp.EnumWindows(myCallBack, 0);
                                IntPtr proc = EnumReportApp.Handle;
                                WinApi.ShowWindow(proc, 1);
                                WinApi.SetForegroundWindow(proc);
                                pipeServer.Disconnect();
                            }

                            // Contains("-u") matches any line holding those two characters, not
                            // only the exact -u argument.
                            if (line.Contains("Update:") || line.Contains("GalberaUptodate:") || line.Contains("-u"))
                            {
                                sw.WriteLine("PipeServer going to be closed");
                                pipeServer.Disconnect();
                                pipeServer.Dispose();
                                pipeServer.Close();

                                Process currentprocess = Process.GetCurrentProcess();
                                currentprocess.Kill();
                            }
                        }
                        else
                        {
                            // Wait for connection
                            pipeServer.WaitForConnection();

                        }
                    }
                }

                catch (IOException e)
                {
                }
            }
            pipeServer.Close();
        }

    }
}
