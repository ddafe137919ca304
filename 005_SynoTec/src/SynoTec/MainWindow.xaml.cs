/*
 * Runs the per-user tray notifier. The constructor first looks for another process with the same
 * name whose session belongs to the same user and domain; if one answers on a named pipe, this
 * process hands over to it and ends. Otherwise it builds the tray icon and menu, enables filtering
 * through a command object, warns when no admin install is recorded and probes one HTTPS site so a
 * certificate callback can flag an unexpected issuer. A BackgroundWorker then fetches the next
 * command from Service on a worker thread and executes it against the shared NotifyIcon when each
 * fetch completes. A background thread serves the pipe so that later duplicates can report to this
 * instance.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using BelroDor.Win10;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32; 

namespace SynoTec
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Variables
        /// <summary>
        /// The one tray icon for the process. The menu, every balloon and each executed Command
        /// share it, so a handler that one command adds to its events stays attached until
        /// something removes it.
        /// </summary>
        NotifyIcon nIcon = new NotifyIcon();
        /// <summary>
        /// Polls for notification commands. DoWork and RunWorkerCompleted are wired in the
        /// constructor, and each completion starts the next run.
        /// </summary>
        BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Set by worker_DoWork on the worker thread and read by worker_RunWorkerCompleted, which
        /// executes it and then clears it to null.
        /// </summary>
        Command command;

        /// <summary>
        /// A zero server handle means the local machine, and the two ints are the WTS_INFO_CLASS
        /// members for user name and domain name passed to WTSQuerySessionInformationW.
        /// </summary>
        internal static IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;
        internal static int WTS_UserName = 5;
        internal static int WTSDomainName = 7;

        /// <summary>
        /// On success ppBuffer points to a null-terminated UTF-16 string, which is why each result
        /// is read with Marshal.PtrToStringUni.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformationW")]
        public extern static bool WTSQuerySessionInformationW(System.IntPtr hServer, int SessionId, int WTSInfoClass, out System.IntPtr ppBuffer, out System.IntPtr pBytesReturned);

        /// <summary>
        /// Compared with the server's version in checkUpdate, and sent to the helper process in
        /// both of its outcomes.
        /// </summary>
        private String currentVersion = "3.0.367";
        #endregion

        /// <summary>
        /// Returns the text before the first occurrence of pos, or an empty string when pos is
        /// absent, so callers test Contains first when the input must survive; before("X, C=Y",
        /// ",") gives "X".
        /// </summary>
        public String before(String input, String pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1)
                return "";
            return input.Substring(0, index);
        }

        /// <summary>
        /// Returns the text after the first occurrence of pos, or an empty string when pos is
        /// absent; after("CN=A, O=B, C=C", "O=") gives "B, C=C".
        /// </summary>
        public String after(String input, String pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1)
                return "";
            return input.Substring(index + pos.Length);
        }

        /// <summary>
        /// The duplicate check runs before startNotifier, so a second copy for the same account
        /// exits before it ever shows a tray icon or opens the pipe server.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            Process currentProc = Process.GetCurrentProcess();

            // These default to a single space, so a failed session lookup leaves a non-null
            // placeholder on which Equals can still be called.
            String otherUserName = " ";
            IntPtr userNamePtr;
            IntPtr pBytesReturned;

            String currentProc_UserName = " ";
            String currentProc_DomainName = " ";

            // Both lookups use this process's session id, and each candidate below is compared
            // against the pair read here.
            if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE, currentProc.SessionId, WTS_UserName, out userNamePtr, out pBytesReturned))
            {
                currentProc_UserName = Marshal.PtrToStringUni(userNamePtr);
            }

            String otherDomain = " ";

            if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE, currentProc.SessionId, WTSDomainName, out userNamePtr, out pBytesReturned))
            {
                currentProc_DomainName = Marshal.PtrToStringUni(userNamePtr);
            }

            // Only processes with the same executable name are candidates, and the id check skips
            // this process itself.
            foreach (Process otherProc in Process.GetProcesses())
            {
                if (otherProc.ProcessName.Equals(currentProc.ProcessName))
                {
                    if (otherProc.Id == currentProc.Id)
                    {
                        continue;
                    }
                    bool userNameRead = false;

                    // A candidate whose user name cannot be read is passed over without a pipe
                    // attempt, and so is one that belongs to a different user.
                    if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE, otherProc.SessionId, WTS_UserName, out userNamePtr, out pBytesReturned))
                    {
                        otherUserName = Marshal.PtrToStringUni(userNamePtr);
                        userNameRead = true;
                    }
                    if (userNameRead)
                    {
                        if (!otherUserName.Equals(currentProc_UserName))
                        {
                            continue;
                        }

                        if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE, otherProc.SessionId, WTSDomainName, out userNamePtr, out pBytesReturned))
                        {
                            otherDomain = Marshal.PtrToStringUni(userNamePtr);
                        }

                        if (otherDomain.Equals(currentProc_DomainName))
                        {
                            // It is clear that this process is running under the same account
                            String serverPipeName = currentProc_DomainName + "\\" + currentProc_UserName + "_TalvoDorPipe";

                            // The name must match the one CheckMultipleInstanceFunction builds
                            // from the same domain and user, or the two instances never meet; for
                            // domain DOM and user alice it is DOM\alice followed by the fixed
                            // suffix.
                            NamedPipeClientStream clientStream = new NamedPipeClientStream(serverPipeName);
                            try
                            {
                                // A candidate with no listener costs up to 5000 ms here before the
                                // loop moves on, so three such same-named processes can delay
                                // startup by 15 seconds.
                                clientStream.Connect(5000);
                            }
                            catch (TimeoutException)
                            {
                                // No listener answers, so that process is no running notifier to
                                // hand over to.
                                continue;
                            }
                            // The server side matches this line with Contains and answers by
                            // showing a balloon of its own.
                            StreamWriter sWriter = new StreamWriter(clientStream);
                            sWriter.WriteLine("TalvoDor already running");
                            sWriter.Flush();
                            clientStream.Close();

                            // Ends this process at once. Nothing after this point runs, so the
                            // account gets no second tray icon and no second pipe server.
                            currentProc.Kill();
                        }
                    }
                }
            }

            // Both handlers are attached before startNotifier calls RunWorkerAsync, so the very
            // first result already reaches worker_RunWorkerCompleted.
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);

            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            this.Visibility = Visibility.Hidden;

            startNotifier();
            // Runs on its own thread because WaitForConnection blocks. IsBackground lets the
            // process exit while that thread is still waiting.
            Thread listenForMultiple = new Thread(() => CheckMultipleInstanceFunction(currentProc_DomainName + "\\" + currentProc_UserName));
            listenForMultiple.IsBackground = true;
            listenForMultiple.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread and only stores the fetched command, leaving all work on
        /// the icon to the completion handler.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Service service = Service.Instance;
            command = service.GetNotificationCommand();
           
        }

        /// <summary>
        /// BackgroundWorker raises this through the context captured at RunWorkerAsync. Every such
        /// call comes from the constructor or from this handler, so the command executes on the UI
        /// thread.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (command != null)
            {
                // Detaches the click-to-enable handler added in startNotifier, so clicking a
                // balloon that the command shows does not also launch the elevated settings
                // helper.
                nIcon.BalloonTipClicked -= new EventHandler(nIcon_DoubleClick);
                command.execute(nIcon);
                command = null;
            }
            // Restarting on every completion, whether or not a command arrived, keeps the polling
            // loop running for the life of the process.
            worker.RunWorkerAsync();
        }

        private void showNotification(String title, String content)
        {
            nIcon.Visible = true;
            nIcon.ShowBalloonTip(50000, title, content, ToolTipIcon.Info);
        }

        /// <summary>
        /// Starts the helper from the base directory with the runas verb. If the user declines the
        /// UAC prompt, Process.Start throws, the empty catch swallows it, and the click does
        /// nothing.
        /// </summary>
        private void about_click(object sender, EventArgs e)
        {
            try
            {
                String weldaRelPath = AppDomain.CurrentDomain.BaseDirectory + "WeldaRel.exe";
                String args = "AboutGalbera";
                ProcessStartInfo weldaRelInfo = new ProcessStartInfo(weldaRelPath);
                weldaRelInfo.UseShellExecute = true;
                weldaRelInfo.Verb = "runas";
                weldaRelInfo.Arguments = args;
                Process.Start(weldaRelInfo);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Uses the current user's SID as the value name under UserMap to find an id. It then reads
        /// DashboardURL from ChildInfo under that id and passes it to the dashboard executable as
        /// DashboardURL:&lt;url&gt;.
        /// </summary>
        private void dashboard_click(object sender, EventArgs e)
        {
            String myRunningUser = System.Security.Principal.WindowsIdentity.GetCurrent().User.ToString();
            Microsoft.Win32.RegistryKey key;
            // The Wow6432Node path is tried first. The plain Software path is used only when the
            // Wow6432Node UserMap key is missing, not when that key exists but holds no value for
            // this user.
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Galbera" + "\\UserMap");
            if (key != null)
            {
                String chid = key.GetValue(myRunningUser)?.ToString();
                String childInfoKey = "Software\\Wow6432Node\\Galbera" + "\\ChildInfo\\" + chid;
                Microsoft.Win32.RegistryKey childInfo = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(childInfoKey);
                // A user without a UserMap value gives a null chid. This check stops the launch,
                // since the key path built from a null chid would end at ChildInfo itself.
                if (chid != null && childInfo != null)
                {
                    // When DashboardURL is missing, the argument becomes the bare prefix
                    // DashboardURL:.
                    String dashboardURL = childInfo.GetValue("DashboardURL")?.ToString();
                    
                    try
                    { 
                        String dashboardexepath = AppDomain.CurrentDomain.BaseDirectory + "GalberaDashboard.exe";
                        String args = "DashboardURL:" + dashboardURL;
                        ProcessStartInfo dashboardinfo = new ProcessStartInfo(dashboardexepath);
                        dashboardinfo.UseShellExecute = true;
                        dashboardinfo.Arguments = args;
                        Process.Start(dashboardinfo);
                    }
                    catch (System.Exception ex)
                    {
                    }
                    
                }
            }
            else
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Galbera" + "\\UserMap");
                if (key != null)
                {
                    String chid = key.GetValue(myRunningUser)?.ToString();
                    String childInfoKey = "Software\\Galbera" + "\\ChildInfo\\" + chid;
                    Microsoft.Win32.RegistryKey childInfo = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(childInfoKey);
                    if (chid != null && childInfo != null)
                    {
                        String dashboardURL = childInfo.GetValue("DashboardURL")?.ToString();

                        try
                        {
                            String dashboardexepath = AppDomain.CurrentDomain.BaseDirectory + "GalberaDashboard.exe";
                            String args = "DashboardURL:" + dashboardURL;
                            ProcessStartInfo dashboardinfo = new ProcessStartInfo(dashboardexepath);
                            dashboardinfo.UseShellExecute = true;
                            dashboardinfo.Arguments = args;
                            Process.Start(dashboardinfo);
                        }
                        catch (System.Exception ex)
                        {
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Only adds a balloon; the return value keeps standard validation and accepts the
        /// certificate only when SslPolicyErrors is None.
        /// </summary>
        bool OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            String issuerString = certificate.Issuer;

            String organisation = "";

            // Prefers the O= value for the message. For the issuer CN=X Root, O=X Ltd, C=US,
            // organisation becomes X Ltd while issuerString keeps the whole issuer text.
            if(issuerString.Contains("O="))
            {
                organisation = after(issuerString, "O=");
                if(organisation.Contains(","))
                    organisation = before(organisation, ",");
            }
            else if(issuerString.Contains("CN="))
            {
                // When the issuer has no O= part, issuerString itself is cut down to the CN value,
                // so the name check below tests only that value.
                issuerString = after(issuerString, "CN=");
                if (issuerString.Contains(","))
                    issuerString = before(issuerString, ",");
            }
            
            // Any issuer whose text contains neither expected name triggers the balloon. With the
            // organisation X Ltd, the body reads Disable X Ltd Web protection/Shield.
            if (!issuerString.Contains("GalberaCA"))
            {
                if (!issuerString.Contains("Google"))
                {
                    String body; 

                    // organisation stays empty when the issuer had no O= part, and the CN value is
                    // named instead.
                    if(organisation.Length == 0)
                        body = "Disable " + issuerString + " Web protection/Shield";
                    else
                        body = "Disable " + organisation + " Web protection/Shield";

                    nIcon.Visible = true;
                    nIcon.ShowBalloonTip(10000, "Galbera may not work properly.!", body, ToolTipIcon.Info);
                }
            }
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Sets up the tray icon and menu, enables filtering for this account through
        /// EnableNotifierCommand, warns when no admin install is found and probes TLS. It starts
        /// the polling worker last.
        /// </summary>
        private void startNotifier()
        {
            String executingPath = AppDomain.CurrentDomain.BaseDirectory + "Images\\alaiadisabled.ico";
            nIcon.DoubleClick += new EventHandler(nIcon_DoubleClick);
            // The icon is loaded from the Images folder under the base directory. If the file is
            // missing, the Icon constructor throws and the exception leaves the MainWindow
            // constructor.
            nIcon.Icon = new System.Drawing.Icon(executingPath);
            nIcon.Visible = true;
            nIcon.Text = "Galbera Filter Disabled";
            nIcon.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            nIcon.ContextMenuStrip.Enabled = true;
            nIcon.ContextMenuStrip.Items.Add("My Dashboard", null, dashboard_click);
            nIcon.ContextMenuStrip.Items.Add("Settings", null, this.nIcon_DoubleClick);
            nIcon.ContextMenuStrip.Items.Add("Check Update", null, this.checkUpdate);
            nIcon.ContextMenuStrip.Items.Add("Online Help", null, this.onlineHelp);
            nIcon.ContextMenuStrip.Items.Add("Report Problem", null, this.reportProblem);
            nIcon.ContextMenuStrip.Items.Add("About", null, this.about_click);

            String currentRunningUser = WindowsIdentity.GetCurrent().Name;

            String serverPipeName = currentRunningUser + "_galbera_pipe";

            EnableNotifierCommand enableNotifierCommand = new EnableNotifierCommand();
            enableNotifierCommand.setArgument("User", currentRunningUser);
            enableNotifierCommand.setArgument("PipeName", serverPipeName);
            // success controls only the TLS probe below; the admin check and the worker start run
            // either way.
            bool success = enableNotifierCommand.execute(nIcon);

            Microsoft.Win32.RegistryKey key;

            // Only the presence of an AdminInfo key counts, and its values are not read. The
            // Wow6432Node path is tried before the plain Software path.
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Galbera" + "\\AdminInfo");
            bool isAdminInstalled = false;
            if (key != null)
            {
                isAdminInstalled = true;
            }
            else
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Galbera" + "\\AdminInfo");
                if (key != null)
                {
                    isAdminInstalled = true;
                }
            }

            if (!isAdminInstalled)
            {
                nIcon.Visible = true;
                nIcon.ShowBalloonTip(10000, "Galbera Filter Disabled", "Click here to Enable Galbera Filter", ToolTipIcon.Info);
                // Stays attached until worker_RunWorkerCompleted executes the first command and
                // removes it.
                nIcon.BalloonTipClicked += new EventHandler(nIcon_DoubleClick);
            }

            if (success)
            {
                try
                {
                    // Set process-wide, so this callback also sees the certificates of every later
                    // HttpWebRequest, including the update check.
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnValidateCertificate);
                    string url = "https://www.google.com";
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                    req.Method = "GET";
                    // The response is never read; the request serves to run OnValidateCertificate
                    // on the site's chain. GetResponse blocks the constructor until the site
                    // answers or the request times out, and any failure, a rejected certificate
                    // included, is swallowed.
                    HttpWebResponse webresponse = (HttpWebResponse)req.GetResponse();
                }
                catch (System.Exception ex)
                {

                }
            }

            // Started only after setup, so the first command finds the icon already prepared.
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Handles double-clicks on the icon, the Settings item and the enable balloon by starting
        /// the helper elevated with no arguments.
        /// </summary>
        private void nIcon_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                String clientexepath = AppDomain.CurrentDomain.BaseDirectory + "WeldaRel.exe";
                ProcessStartInfo clientinfo = new ProcessStartInfo(clientexepath);
                clientinfo.UseShellExecute = true;
                clientinfo.Verb = "runas";
                Process.Start(clientinfo);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Expects the downloaded body to hold Version:, VersionInfo: and DownloadUrl: lines in
        /// that order, each ending in a newline.
        /// </summary>
        private void checkUpdate(object sender, EventArgs e)
        {
            String body = "";
            try
            {
                WebRequest request = WebRequest.Create("https://downloads.example/windows8/notifier/UpdateInfo.meta");
                request.Credentials = CredentialCache.DefaultCredentials;
                // Any download failure leaves body empty. Every field then comes out empty,
                // TryParse fails, and the up-to-date branch runs.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Console.WriteLine(response.StatusDescription);
                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                body = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();
            }
            catch (System.Exception ex)
            {
            }

            String versionString = "";
            String downloadURL = "";
            String versInfo = "";

            // Each step moves body past the line just consumed; for Version: 4.0.0\nVersionInfo:
            // fixes\nDownloadUrl: u\n the three fields are 4.0.0, fixes and u.
            body = after(body, "Version: ");
            versionString = before(body, "\n");
            body = after(body, "\n");

            body = after(body, "VersionInfo: ");
            versInfo = before(body, "\n");
            body = after(body, "\n");

            body = after(body, "DownloadUrl: ");
            // A last line without a trailing newline gives an empty downloadURL, because before
            // returns an empty string when the separator is missing.
            downloadURL = before(body, "\n");


            // Compared part by part, so 4.0.0 is newer than 3.0.367; a version that does not
            // parse counts as no update.
            Version serverVersion;
            // With the sample above this becomes 3.0.367::4.0.0::u::"fixes"::, with the info
            // quoted and every field ended by a double colon.
            String sendString = currentVersion + "::" + versionString + "::" + downloadURL + "::\"" + versInfo + "\"::";

            if (Version.TryParse(versionString, out serverVersion) && serverVersion > new Version(currentVersion))
            {
                try
                {
                    String weldaRelPath = AppDomain.CurrentDomain.BaseDirectory + "WeldaRel.exe";
                    // Launched elevated; if the user declines the prompt, the exception goes into
                    // the empty catch.
                    String args = "Update:" + sendString;
                    ProcessStartInfo weldaRelInfo = new ProcessStartInfo(weldaRelPath);
                    weldaRelInfo.UseShellExecute = true;
                    weldaRelInfo.Verb = "runas";
                    weldaRelInfo.Arguments = args;
                    Process.Start(weldaRelInfo);
                }
                catch (System.Exception ex)
                {
                }
            }
            else
            {
                try
                {
                    String weldaRelPath = AppDomain.CurrentDomain.BaseDirectory + "WeldaRel.exe";
                    // Reports only the local version, ended by the same double colon.
                    String args = "GalberaUptodate:" + currentVersion + "::";
                    ProcessStartInfo weldaRelInfo = new ProcessStartInfo(weldaRelPath);
                    weldaRelInfo.UseShellExecute = true;
                    weldaRelInfo.Verb = "runas";
                    weldaRelInfo.Arguments = args;
                    Process.Start(weldaRelInfo);
                }
                catch (System.Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Both help items open the same support page through the shell, so the default browser
        /// handles it.
        /// </summary>
        private void onlineHelp(object sender, EventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("https://www.product.example/support") { UseShellExecute = true });
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens the same page as onlineHelp, in the same way.
        /// </summary>
        private void reportProblem(object sender, EventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("https://www.product.example/support") { UseShellExecute = true });
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Serves one client at a time on the per-account pipe. A duplicate's message gets a
        /// balloon and a disconnect, after which the loop waits for the next client.
        /// </summary>
        public void CheckMultipleInstanceFunction(String userName)
        {
            String serverPipeName = userName + "_TalvoDorPipe";
            NamedPipeServerStream pipeserver = new NamedPipeServerStream(serverPipeName, PipeDirection.InOut);
            // Blocks this background thread until the first duplicate connects.
            pipeserver.WaitForConnection();

            try
            {
                StreamReader sReader = new StreamReader(pipeserver);
                StreamWriter sWriter = new StreamWriter(pipeserver);
                while (true)
                {
                    // After Disconnect, IsConnected is false, so the next pass waits for a new
                    // client instead of reading.
                    if (pipeserver.IsConnected)
                    {

                        // ReadLine returns null once the client has closed its end; nothing is
                        // shown then, and the loop checks the connection again.
                        String command = sReader.ReadLine();

                        if (command != null)
                        {
                            // Uses Contains rather than equality, so any line that holds the
                            // phrase matches.
                            if (command.Contains("TalvoDor already running"))
                            {
                                nIcon.Visible = true;
                                nIcon.ShowBalloonTip(10000, "Galbera Notifer", "TalvoDor is already running", ToolTipIcon.Info);
                                pipeserver.Disconnect();
                            }
                            // A line containing kill stops the server: the loop ends and the pipe
                            // closes, so later duplicates time out on Connect and carry on
                            // starting.
                            if (command.Contains("kill"))
                            {
                                pipeserver.Disconnect();
                                break;
                            }
                        }
                    }
                    else
                    {
                        pipeserver.WaitForConnection();
                    }
                }

            }
            catch (IOException e)
            {
            }

            // Reached after kill or after an IOException such as a broken pipe, and the listener
            // is not started again.
            pipeserver.Close();
        }
    }
}
