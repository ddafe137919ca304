/*
 * Sets up the main window and lets only one instance run per Windows user. The constructor creates
 * a log file if needed and reads the session user name of this process through the WTS API. It
 * then compares that name with the user of every other process that has the same name, and on a
 * match brings that process's window forward and ends itself. Finally it loads the title-bar
 * images and shows an error page for local accounts. The event handlers close, minimize or drag
 * the window.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Windows;
using System.Runtime.InteropServices;
using TelroTor;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using System.Security.Principal;

namespace DalmeNex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        internal static IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;
        /// <summary>
        /// Passed as the WTSInfoClass argument so the query returns the session's user name.
        /// </summary>
        internal static int WTS_UserName = 5;

        [DllImport("Wtsapi32.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public static extern bool WTSQuerySessionInformationW(
            IntPtr hServer,
            int SessionId,
            int WTSInfoClass,
            [Out()] out IntPtr ppBuffer,
            [Out()] out IntPtr pBytesReturned);

        [DllImport("Wtsapi32.dll")]
        public static extern void WTSFreeMemory(IntPtr pMemory);

        public MainWindow()
        {
            InitializeComponent();

            string logfile = "NetworkClientLog.txt";
            // The start line is written only when the file is new, and the relative name resolves
            // against the working directory.
            if (!File.Exists(logfile))
            {
                string log = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " DalmeNex Starts" + Environment.NewLine;
                File.WriteAllText(logfile, log);
            }

            Process currentRunningProcess = Process.GetCurrentProcess();
            string currentProcessUserName = " ";
            // Stays a single space if the query below fails, so it then matches only another
            // process whose user name is also that space.
            string currentrunningprocessusername = " ";
            IntPtr ppBuffer;
            IntPtr pBytesReturned;

            if (WTSQuerySessionInformationW(
                    WTS_CURRENT_SERVER_HANDLE, currentRunningProcess.SessionId,
                        WTS_UserName, out ppBuffer, out pBytesReturned))
            {

                currentrunningprocessusername = Marshal.PtrToStringUni(ppBuffer);
                // The buffer belongs to the WTS API and is released only after its text has been
                // copied into a managed string.
                WTSFreeMemory(ppBuffer);
            }

            foreach (Process checkisclientprocess in Process.GetProcesses())
            {
                // The whole name must match, so a process whose name only contains this one's is
                // not checked.
                if (checkisclientprocess.ProcessName.Equals(currentRunningProcess.ProcessName))
                {
                    // The current process also matches by name, so it is skipped here.
                    if (checkisclientprocess.Id == currentRunningProcess.Id)
                    {
                        continue;
                    }
                    bool userfound = false;
                    IntPtr username, returnlength;
                    if (WTSQuerySessionInformationW(
                    WTS_CURRENT_SERVER_HANDLE, checkisclientprocess.SessionId,
                        WTS_UserName, out username, out returnlength))
                    {

                        currentProcessUserName = Marshal.PtrToStringUni(username);
                        WTSFreeMemory(username);
                        userfound = true;
                    }
                    if (userfound)
                    {
                        // A same-named process run by a different user is passed over, so each
                        // user can keep their own instance.
                        if (currentProcessUserName.Equals(currentrunningprocessusername))
                        {
                            IntPtr handle = checkisclientprocess.MainWindowHandle;
                            WinApi.ShowWindow(handle, 1);
                            WinApi.SetForegroundWindow(handle);
                            // Ends this process right away, so the loop and the rest of the
                            // constructor never run.
                            currentRunningProcess.Kill();
                        }
                        else
                            continue;
                    }
                }

            }


            // BaseDirectory ends with a path separator, so appending the relative part gives a
            // full file path for the URI.
            string minimizeImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\valtedor-4.png";
            minimizeImage.Source = new BitmapImage(new Uri(minimizeImagePath));

            string closeImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\valtedor-7.png";
            closeImage.Source = new BitmapImage(new Uri(closeImagePath));
                                                                             
            string localmachinename = Environment.MachineName;
            // Compared in upper case so case differences don't matter; with a name such as
            // PC1\alice on a machine named PC1 the result is true and the frame switches to the
            // error page.
            bool machine = WindowsIdentity.GetCurrent().Name.ToUpper().Contains(localmachinename.ToUpper());
            File.AppendAllText(logfile, DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Local Value " + machine.ToString() + Environment.NewLine);
            if (machine)
                _mainFrame.Source = new Uri("LocalUserError.xaml", UriKind.Relative);

        }

        private void Right_button_close_click(object sender, MouseButtonEventArgs e)
        {
            // Shutdown is called explicitly, so the app ends here whatever mode was set before.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Application.Current.Shutdown();
        }
        /// <summary>
        /// Does the same as the right-side close handler.
        /// </summary>
        private void Left_button_close_down(object sender, MouseButtonEventArgs e)
        {
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Application.Current.Shutdown();
        }
        private void Right_button_minimize_click(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        private void Left_button_minimize_down(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        private void WindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {          
            // DragMove needs the left button held down, which this handler's event guarantees.
            this.DragMove();
        }

        
    }

}
