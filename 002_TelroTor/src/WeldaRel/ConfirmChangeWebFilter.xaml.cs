/*
 * Confirmation page shown before a child profile is assigned to one Windows user. Continue
 * resolves the selected child's name to its UUID through childList, then sends a single
 * "sid,childId;" pair with SetSysElranexUserMapCommand on a background worker. A success status
 * navigates to FilterSetupSuccess; anything else shows a failure message and stays on the page.
 * lastActivity carries the inactivity timer between pages: more than 15 minutes since it was last
 * set sends the user back to Login instead of saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TelroTor;

namespace WeldaRel
{
    /// <summary>
    /// Interaction logic for ConfirmChangeWebFilter.xaml
    /// </summary>
    public partial class ConfirmChangeWebFilter : Page
    {
        //Mark: Private Objects
        private readonly WinUser winUser;
        /// <summary>
        /// Shared with the other pages and passed on unchanged. Only winUser is changed here,
        /// through its setters.
        /// </summary>
        private readonly List<WinUser> wUserList;
        private readonly string imagePath;
        private readonly string selectedChild;
        private readonly Dictionary<string, ChildInfo> childList;
        
        private DateTime lastActivity;
        /// <summary>
        /// Set by DoWork and read by the completion handler. If execute throws, it keeps its
        /// previous value, which is null on a first attempt and lands in the catch branch.
        /// </summary>
        private CommandResponse response;
        private SetSysElranexUserMapCommand command;

        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();

        //Mark: Constructors
        public ConfirmChangeWebFilter(List<WinUser> wUserList, WinUser winUser, string imagePath, Dictionary<string, ChildInfo> childList, DateTime lastActivity,string selectedChild)
        {
            this.winUser = winUser;
            this.wUserList = wUserList;
            this.imagePath = imagePath;
            this.childList = childList;
            this.lastActivity = lastActivity;
            this.selectedChild = selectedChild;

            backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);

            InitializeComponent();

            confirm_title.Content = "Have you set up screen time for " + selectedChild.ToString();
            confirm_description.Text = "Check if screen time schedules are set properly. Otherwise, " + winUser.getUserName().ToString() + " will not be able to access the device.";
        }

        private static readonly string STATUS_SAVING_SETTINGS = "Saving filter settings...Please Wait";
        private static readonly string STATUS_SAVE_SETTINGS_FAILED = "Error in saving filter settings.!";

        //Mark:- Backgroundworker events
        #region backgroundworker_events
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Any exception, including one from a null response, ends in the failure message;
            // e.Error is not read.
            try
            {
                lastActivity = DateTime.Now;
                if (response.getStatus() == (int)ResponseStatus.COMMAND_SUCCESS)
                {
                    NavigationService.Navigate(new FilterSetupSuccess(wUserList, winUser, imagePath, childList,lastActivity));
                }
                else
                {
                    System.IO.File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " set sys map failed " + Environment.NewLine);
                    status.Content = STATUS_SAVE_SETTINGS_FAILED;
                }
            }
            catch (Exception exception)
            {
                System.IO.File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " set sys map failed ex "+exception.Message + Environment.NewLine);
                status.Content = STATUS_SAVE_SETTINGS_FAILED;
            }
        }

        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Also refreshes the timer from the worker thread, so time spent saving counts as
            // activity.
            lastActivity = DateTime.Now;
            response = command.execute();
        }
        #endregion backgroundworker_events

        //Mark: Events Handling
        #region Events_Handler
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the previous page when the journal has one; otherwise the click does
            // nothing.
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        private void continue_Click(object sender, RoutedEventArgs e)
        {
            // For example, a last action at 10:00 and a click at 10:16 gives 16 > 15, so the user
            // goes to Login and nothing is saved.
            if (DateTime.Now.Subtract(lastActivity).TotalMinutes > 15)
            {
                NavigationService.Navigate(new Login());
            }
            else
            {
                lastActivity = DateTime.Now;

                status.Content = STATUS_SAVING_SETTINGS;
                status.Visibility = Visibility.Visible;

                // The child id defaults to "0" and is replaced by the key of the first child whose
                // name equals the selected one. With no match, "0" is sent, which
                // DeviceSetup.getChildList treats as the disable-web-filtering entry.
                winUser.setChildUser(selectedChild);
                winUser.setChildId("0");
                foreach (var kvp in childList)
                {
                    if (winUser.getChildUser().Equals(kvp.Value.getName()))
                    {
                        winUser.setChildId(kvp.Key.ToString());
                        break;
                    }
                }
                command = new SetSysElranexUserMapCommand();
                
                // Uses the "sid,uuid;" format that getChildList parses from UserMap; only this
                // user's pair is sent.
                string data = winUser.getUserSid() + "," + winUser.getChildId() + ";";
                command.setArgument("UserMap", data);

                // A click during a running save is dropped here, even though the user's child
                // fields above have already been changed.
                if (backgroundWorker.IsBusy != true)
                    backgroundWorker.RunWorkerAsync();
            }
        }
        #endregion Events_Handler

        
    }
}
