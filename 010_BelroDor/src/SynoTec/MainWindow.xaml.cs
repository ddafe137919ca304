/*
 * Runs a hidden WPF window that keeps a system tray notifier alive for the signed-in user and lets
 * only one copy run per session user and domain. The constructor asks the Terminal Services API
 * for the user and domain of each same-named process. If another copy for the same user answers on
 * a named pipe, it tells that copy it is already running and ends itself. Otherwise it builds the
 * tray icon and menu, enables the notifier through a command object and starts a background worker
 * loop. It also starts a background thread that serves the pipe. Menu items launch a companion
 * executable with elevation, or open a help page in the default browser.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;





namespace SynoTec
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reads one piece of information about a session into an unmanaged buffer. A true return
        /// means ppBuffer points to a UTF-16 string here.
        /// </summary>
        [DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformationW")]
        public static extern bool WTSQuerySessionInformationW(IntPtr hServer, int SessionId, int WTSInfoClass, out IntPtr ppBuffer, out IntPtr pBytesReturned);
        /// <summary>
        /// Zero selects the local server for the WTS query.
        /// </summary>
        internal static IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;
        /// <summary>
        /// The next two values are WTS_INFO_CLASS members passed as WTSInfoClass: the session's
        /// user name and its domain.
        /// </summary>
        internal static int WTS_UserName = 5;
        internal static int WTSDomainName = 7;
        /// <summary>
        /// Pending command that worker_RunWorkerCompleted runs on the tray icon and then clears.
        /// </summary>
        private Command command = null;
        /// <summary>
        /// Returns the text before the first occurrence of pos, or an empty string if pos is
        /// absent. For example, before("Org, C=US", ",") gives "Org".
        /// </summary>
        public string before(string input, string pos)
        {
            int pos1;
            if ((pos1 = input.IndexOf(pos)) == -1) return "";
            return input.Substring(0, pos1);
        }

        /// <summary>
        /// Returns the text after the first occurrence of pos, or an empty string if pos is absent.
        /// For example, after("O=Org, C=US", "O=") gives "Org, C=US".
        /// </summary>
        public string after(string input, string pos)
        {
            int pos1;
            if ((pos1 = input.IndexOf(pos)) == -1) return "";
            return input.Substring(pos1 + pos.Length);
        }

        private System.Windows.Forms.NotifyIcon nIcon = new System.Windows.Forms.NotifyIcon();
        private readonly BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Major, minor and build only, such as "1.2.3".
        /// </summary>
        private string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        private int cVersion;
        public MainWindow()
        {
            // Removes the dots and parses the rest, so "1.2.3" becomes 123. Parts with more than
            // one digit run together, so "1.10.0" becomes 1100.
            cVersion = int.Parse(currentVersion.Replace(".", ""));
            InitializeComponent();
            Process currentProc = Process.GetCurrentProcess();
            // These start as a single space, so a failed WTS query leaves a value that still
            // supports Equals.
            string procUsername = " ";
            string currentProc_UserName = " ";
            string currentProc_DomainName = " ";
            string procDomainname=" ";
            IntPtr ppbuff, ppbrtn;
            bool success = false;

            /* Here we have added new code for multipleInstance check */

            /* We use Session ID and current user name to identify the current process and 
               We check the process by session and name */
            if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE, currentProc.SessionId, WTS_UserName, out ppbuff, out ppbrtn))
            {
                currentProc_UserName = Marshal.PtrToStringUni(ppbuff);
            }
            if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE, currentProc.SessionId, WTSDomainName, out ppbuff, out ppbrtn))
            {
                currentProc_DomainName = Marshal.PtrToStringUni(ppbuff);
            }
            Process[] allProc = Process.GetProcesses();
            foreach (Process proc in allProc)
            {
                // Names are matched whole, and our own Id is skipped. A match counts only if both
                // the session user name and the domain equal ours.
                if (proc.ProcessName.Equals(currentProc.ProcessName) && proc.Id != currentProc.Id)
                {
                    IntPtr ppbuff2, ppbrtn2;
                    success = false;
                    if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE, proc.SessionId, WTS_UserName, out ppbuff2, out ppbrtn2))
                    {
                        procUsername = Marshal.PtrToStringUni(ppbuff2);
                        success = true;
                    }
                    if (success && procUsername.Equals(currentProc_UserName))
                    {
                        if (WTSQuerySessionInformationW(WTS_CURRENT_SERVER_HANDLE, proc.SessionId, WTSDomainName, out ppbuff2, out ppbrtn2))
                        {
                            procDomainname = Marshal.PtrToStringUni(ppbuff2);
                        }
                        if (procDomainname.Equals(currentProc_DomainName))
                        {
                            // The pipe name must match the server created in
                            // CheckMultipleInstanceFunction. When no listener answers, that process
                            // is no running notifier to hand over to.
                            NamedPipeClientStream pipe = new NamedPipeClientStream(currentProc_DomainName + @"\" + currentProc_UserName + "_SynoTecPipe");
                            try
                            {
                                // Waits up to 5000 ms for the other copy's listener before moving
                                // on to the next process.
                                pipe.Connect(5000);
                            }
                            catch (TimeoutException)
                            {
                                continue;
                            }
                            StreamWriter sw1 = new StreamWriter(pipe);
                            sw1.WriteLine("SynoTec already running");
                            sw1.Flush();
                            pipe.Close();
                            // Hands over to the copy that is already running by ending this
                            // process, so the setup below never runs here.
                            currentProc.Kill();
                        }
                    }
                }

            }
            /* End of multipleInstance check code*/
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            // RunWorkerCompleted restarts the worker each time, so both handlers must be attached
            // before startNotifier first calls RunWorkerAsync.
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            this.Visibility = Visibility.Hidden;
            startNotifier();
            // The pipe server blocks while it waits for clients, so it runs on its own thread.
            // IsBackground lets the process exit without waiting for that thread.
            Thread checkMultipleInst = new Thread(() =>
            {
                CheckMultipleInstanceFunction(currentProc_DomainName + @"\" + currentProc_UserName);
            });
            checkMultipleInst.IsBackground = true;
            checkMultipleInst.Start();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Blocks on the worker thread. When it returns, the worker completes and the
            // completion handler runs.
            Service.Instance.GetNotificationCommand();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs any pending command against the tray icon, clears it, then starts the worker
            // again. DoWork and this handler therefore form an endless polling loop.
            if (command != null)
            {
                command.execute(ref nIcon);
                command = null;
            }
            worker.RunWorkerAsync();
        }
        private void showNotification(string title, string content)
        {
            // Always uses the Info icon with a 50000 ms timeout.
            nIcon.ShowBalloonTip(50000, title, content, System.Windows.Forms.ToolTipIcon.Info);
        }

        private void about_click(Object sender, EventArgs e)
        {
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "TelroTor.exe";
                string arg = "AboutValtedor";
                ProcessStartInfo startInfo = new ProcessStartInfo(path)
                {
                    UseShellExecute = true,
                    Verb = "runas",
                    Arguments = arg
                };
                Process.Start(startInfo);
            }
            catch (Exception p)
            {
            }
        }

        /// <summary>
        /// Inspects the issuer of each server certificate, warns if it comes from an unexpected
        /// issuer, and accepts the certificate only when there are no policy errors. The warning
        /// never changes the result.
        /// </summary>
        private bool OnValidateCertificate(object sender,
    X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            //validate the cert
            string issuer = certificate.Issuer.ToString();
            string issuerOrg = "";
            // If the issuer has an O= part, only issuerOrg is trimmed to that value, and the name
            // test below still searches the whole issuer string. Without O=, issuer itself is cut
            // down to its CN= value.
            if (issuer.Contains("O="))
            {
                issuerOrg = after(issuer, "O=");
                if (issuerOrg.Contains(","))
                {
                    issuerOrg = before(issuerOrg, ",");
                }
            }
            else if (issuer.Contains("CN="))
            {
                issuer = after(issuer, "CN=");
                if (issuer.Contains(","))
                {
                    issuer = before(issuer, ",");
                }
            }
            if (!issuer.Contains("ValtedorCAC") && !issuer.Contains("Google"))
            {
                string message;
                // Prefers the organization name in the message and falls back to the CN value, or
                // to the whole issuer when neither part is present.
                if (issuerOrg.Length != 0)
                {
                    message = "Disable " + issuerOrg + " Web protection/Shield";
                }
                else
                {
                    message = "Disable " + issuer + " Web protection/Shield";
                }
                nIcon.ShowBalloonTip(10000, "Valtedor may not work properly.!", message, System.Windows.Forms.ToolTipIcon.Info);
            }
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        private void startNotifier()
        {

            // Double-clicking the icon and choosing the first menu item both launch the companion
            // executable.
            nIcon.DoubleClick += new EventHandler(nIcon_DoubleClick);
            nIcon.Icon = new System.Drawing.Icon(Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/disabled.ico")).Stream);
            nIcon.Visible = true;
            nIcon.Text = "Valtedor Filter Disabled";
            nIcon.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            nIcon.ContextMenuStrip.Enabled = true;
            System.Drawing.Image notifierImg = System.Drawing.Image.FromStream(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/rectangle.png")).Stream);
            nIcon.ContextMenuStrip.Items.Add("View my account", notifierImg, new EventHandler(nIcon_DoubleClick));
            nIcon.ContextMenuStrip.Items.Add("Check for update", null, new EventHandler(checkUpdate));
            nIcon.ContextMenuStrip.Items.Add("About Valtedor", null, new EventHandler(about_click));
            nIcon.ContextMenuStrip.Items.Add("Get Help", null, new EventHandler(onlineHelp));
            string userName = WindowsIdentity.GetCurrent().Name;
            string pipeName = userName + "_pipe";
            EnableNotifierCommand cmd = new EnableNotifierCommand();
            cmd.setArgument("User", userName);
            cmd.setArgument("PipeName", pipeName);
            // Its result decides whether the certificate probe below runs.
            bool enabled = cmd.execute(ref nIcon);

            // When no user is logged in, the balloon invites the user to enable filtering.
            // Clicking the balloon runs the same handler as a double-click.
            if (!BelroDor.Settings.IsUserLoggedIn())
            {
                nIcon.ShowBalloonTip(10000, "Valtedor Filter Disabled", "Click here to Enable Valtedor Filter", System.Windows.Forms.ToolTipIcon.Info);
                nIcon.BalloonTipClicked += new EventHandler(nIcon_DoubleClick);
            }
            if (enabled)
            {
                try
                {
                    // The callback is set process-wide, so it applies to every later
                    // HttpWebRequest, not only to this probe.
                    ServicePointManager.ServerCertificateValidationCallback = 
                        new RemoteCertificateValidationCallback(OnValidateCertificate);
                    var webRequest = (HttpWebRequest)WebRequest.Create("https://www.google.com");
                    webRequest.Method = "GET";
                    // The response is discarded. The request only makes OnValidateCertificate
                    // inspect the certificate actually presented, and any failure is ignored.
                    var response = (HttpWebResponse)webRequest.GetResponse();
                }
                catch (Exception e)
                {
                }
            }
            // Starts the DoWork and RunWorkerCompleted loop for the first time.
            worker.RunWorkerAsync();
        }

        private void nIcon_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "TelroTor.exe";
                ProcessStartInfo startInfo2 = new ProcessStartInfo(path);
                startInfo2.UseShellExecute = true;
                startInfo2.Verb = "runas";
                // Starts the companion executable elevated with no arguments. Exceptions are
                // swallowed, as in the other launch handlers.
                Process.Start(startInfo2);
            }
            catch (Exception ex)
            {
            }
        }

        private void checkUpdate(object sender, EventArgs e)
        {
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "TelroTor.exe";
                // Same elevated launch as about_click, with a different argument.
                string arg = "CheckUpdates";
                ProcessStartInfo startInfo = new ProcessStartInfo(path)
                {
                    UseShellExecute = true,
                    Verb = "runas",
                    Arguments = arg
                };
                Process.Start(startInfo);

            }
            catch (Exception ex)
            {

            }
        }


        private void onlineHelp(object sender, EventArgs e)
        {
            try
            {
                // UseShellExecute lets the shell open the address in the default browser.
                Process.Start(new ProcessStartInfo(@"https://www.valtedor.example/parental-controls/windows") { UseShellExecute = true });
            }
            catch (Exception ex) { }

        }

        private void reportProblem(object sender, EventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(@"https://www.valtedor.example/support") { UseShellExecute = true });
            }
            catch (Exception ex) { }
        }
        public void CheckMultipleInstanceFunction(string userName)
        {

            NamedPipeServerStream myServer = new NamedPipeServerStream(userName + "_SynoTecPipe", PipeDirection.InOut);
            myServer.WaitForConnection();

            try
            {
                StreamReader sr = new StreamReader(myServer);
                StreamWriter sw = new StreamWriter(myServer);
                // One reader and one writer are kept across reconnections. When no client is
                // connected, the loop blocks in WaitForConnection, and while connected it blocks
                // in ReadLine.
                while (true)
                {
                    if (myServer.IsConnected)
                    {
                        var readLine = sr.ReadLine();
                        if (readLine != null && readLine.Contains("SynoTec already running"))
                        {
                            nIcon.ShowBalloonTip(10000, "Valtedor Notifer", "SynoTec is already running", System.Windows.Forms.ToolTipIcon.Info);
                            // Disconnecting sends the next pass to WaitForConnection, ready for
                            // the next duplicate copy.
                            myServer.Disconnect();
                        }
                        // A line containing "kill" disconnects and leaves the loop, which closes
                        // the server. An IOException from the pipe ends it the same way.
                        if (readLine != null && readLine.Contains("kill"))
                        {
                            myServer.Disconnect();
                            break;
                        }
                    }
                    else
                    {
                        myServer.WaitForConnection();
                    }
                }
            }
            catch (IOException e)
            {
            }
            myServer.Close();
        }
    }
}
