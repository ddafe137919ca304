/*
 * Shows a page that animates a loading label while a background worker fetches the dashboard URL,
 * then opens that URL in the embedded browser. loadDashboard starts a 500 ms timer and the worker;
 * DoWork runs GetDashboardUrlCommand off the UI thread and stores the reply in cResponse, which
 * RunWorkerCompleted then reads on the UI thread. On a successful reply the completion handler
 * stops the timer and either navigates the browser or shows an error text when the URL is empty.
 * Each step is appended to a log file in the working directory.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for Dashboard.xaml
    /// </summary>
    public partial class Dashboard : Page
    {
         /// <summary>
         /// A new timer is created on each startDashboardTimer call, and stopDashboardTimer stops
         /// only the latest one.
         /// </summary>
         DispatcherTimer dashboardTimer;
        private readonly BackgroundWorker worker = new BackgroundWorker();
        private GetDashboardUrlCommand getDashboardUrlCommand = null;
        CommandResponse cResponse = null;
        void startDashboardTimer()
        {
            // SystemIdle priority runs ticks only when the dispatcher has nothing more urgent, so
            // the animation yields to other UI work.
            dashboardTimer = new DispatcherTimer(DispatcherPriority.SystemIdle);
            dashboardTimer.Tick += new EventHandler(OnUpdateDashboardTimerTick);
            dashboardTimer.Interval = TimeSpan.FromMilliseconds(500);
            dashboardTimer.Start();
        }

        void stopDashboardTimer()
        {
            dashboardTimer.Stop();
        }

        void OnUpdateDashboardTimerTick(object sender, EventArgs e)
        {
            // Cycles one, two, three dots and back to one; the plain text without dots joins the
            // cycle at one dot, and any other text, such as the error message, is left as it is.
            if (loadingLabel.Content.ToString() == "Loading dashboard.")
                loadingLabel.Content = "Loading dashboard. .";
            else if (loadingLabel.Content.ToString() == "Loading dashboard. .")
                loadingLabel.Content = "Loading dashboard. . .";
            else if (loadingLabel.Content.ToString() == "Loading dashboard. . .")
                loadingLabel.Content = "Loading dashboard.";
            else if (loadingLabel.Content.ToString() == "Loading dashboard")
                loadingLabel.Content = "Loading dashboard.";

        }

        public Dashboard()
        {
            InitializeComponent();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted); 
            loadDashboard();
        }


        /// <summary>
        /// Runs on a pool thread; the reply is handed over through the cResponse field rather than
        /// the event arguments.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " init command start" + Environment.NewLine);
            cResponse = getDashboardUrlCommand.execute();
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Dashboard 1 " + Environment.NewLine);
            if (cResponse.getStatus() == (int)ResponseStatus.COMMAND_SUCCESS)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " URL " + Environment.NewLine);
                string url = cResponse.getArgumentForIndex("URL");
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + url.ToString() + Environment.NewLine);
                // An empty URL is treated as a failure: the label is widened and centred to fit
                // the error text, which the tick handler would leave unchanged anyway.
                if (url.Length == 0)
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " URL length 0 " + Environment.NewLine);
                    stopDashboardTimer();
                    loadingLabel.Width = 300;
                    loadingLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                    loadingLabel.Content = "Error in loading dashboard..Try again later";
                }
                else
                {
                    stopDashboardTimer();
                    loadingLabel.Visibility = Visibility.Hidden;
                    webBrowser.Visibility = Visibility.Visible;
                    webBrowser.Navigate(url);
                }
            }
        }


        public void loadDashboard()
        {
            loadingLabel.Visibility = Visibility.Visible;
            startDashboardTimer();
            getDashboardUrlCommand = new GetDashboardUrlCommand();
            // A call while a fetch is still running starts no second run.
            if (!worker.IsBusy)
                worker.RunWorkerAsync();
        }
    }
}
