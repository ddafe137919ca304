/*
 * Applies one filter profile, or no filtering, to a set of selected Windows users and saves the
 * result to the server as user-map deletes, updates and creates. The constructor builds one
 * bordered radio button per profile, after a leading entry that disables filtering; checking one
 * records selectedChild and highlights its row. Save runs changeWebFilter_Worker_DoWork on a
 * BackgroundWorker, which sorts users against the cached serverUserMaps and sends delete, update
 * and create in that order, keeping the cache in step with each successful call.
 * RunWorkerCompleted then shows an error, returns to Login, or clears the selection and navigates
 * back to SelectUsersNew with the shared dictionaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using ValtedorLibrary;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValtedorWebApiResponse;
using ValtedorWebApiRequest;

namespace DalmeNex
{
    /// <summary>
    /// Interaction logic for changeWebFilter.xaml
    /// </summary>
    /// 

    public partial class ChangeWebFilter : Page
    {   
        /// <summary>
        /// Result codes the worker leaves in status for RunWorkerCompleted to act on; AD_SUCCESS
        /// (0) is the only one that navigates back to the user list.
        /// </summary>
        private const int AD_SUCCESS = 0;
        private const int AD_ERROR_USER_MAP_DELETE = 1;
        private const int AD_ERROR_USER_MAP_UPDATE = 2;
        private const int AD_ERROR_USER_MAP_CREATE = 3;
        private const int AD_ERROR_LOGIN = 4;

        public int currentChildUserIndex;
        /// <summary>
        /// Returns the text before the first occurrence of pos, for example before("a=b", "=")
        /// gives "a". A match at index 0 returns "" just as no match does, so a leading separator
        /// cannot be told apart from a missing one.
        /// </summary>
        public string before(string input, string pos)
        {
            int end = input.IndexOf(pos);

            if (end == -1 || end == 0)
                return "";

            else
                return input.Substring(0, end);

        }

        /// <summary>
        /// Returns the text after the first occurrence of pos, for example after("a=b", "=") gives
        /// "b". Under the same index-0 rule, after("=b", "=") returns "" rather than "b".
        /// </summary>
        public string after(string input, string pos)
        {
            int end = input.IndexOf(pos);

            if (end == -1 || end == 0)
                return "";

            else
                return input.Substring(end + pos.Length);
        }

       
      

        private readonly BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Runs the save off the UI thread. Its IsBusy flag also blocks a second save and every
        /// navigation button while a save is running.
        /// </summary>
        private readonly BackgroundWorker changeWebFilterBackgroundWorker = new BackgroundWorker();

        /// <summary>
        /// Row labels in display order: the disable entry first, then the childList values in
        /// dictionary enumeration order.
        /// </summary>
        private List<String> childUserList = new List<String>();
        private Dictionary<int, String> childList = new Dictionary<int, String>();
        /// <summary>
        /// Parallel to the rows. profile_checked walks both lists to reset every row except the one
        /// just checked.
        /// </summary>
        private List<Border> borderList = new List<Border>();
        private List<RadioButton> radioButtonList = new List<RadioButton>();

     

        /// <summary>
        /// The users the new profile is applied to. The worker overwrites their child name and id,
        /// and a successful save empties this dictionary.
        /// </summary>
        private Dictionary<string, WinUser> selectedUserList;

        /// <summary>
        /// Cache of the server's user maps keyed by user name. The constructor stores the caller's
        /// dictionary object, so every change made here is visible to anyone holding that same
        /// dictionary.
        /// </summary>
        private Dictionary<string, responseUserMap> serverUserMaps = new Dictionary<string, responseUserMap>();
        /// <summary>
        /// Text of the checked radio button. It stays null until a row is checked, and save_Click
        /// will not start the worker while it is null.
        /// </summary>
        private string selectedChild;
        private requestIntegration rIntegration;
        private List<requestUserMap> createUserMapList = new List<requestUserMap>();
        private List<requestUserMap> updateUserMapList = new List<requestUserMap>();
        private List<requestUserMap> deleteUserMapList = new List<requestUserMap>();
        private int status = AD_SUCCESS;
        private Dictionary<string, List<WinUser>> userList;
        private Dictionary<string, OrganisationUnit> orgList;

        private void changeWebFilter_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Resetting status and the three lists lets a retried save start clean instead of
            // carrying over maps from an earlier attempt.
            status = AD_SUCCESS;
            createUserMapList = new List<requestUserMap>();
            updateUserMapList = new List<requestUserMap>();
            deleteUserMapList = new List<requestUserMap>();
            
            // First pass: resolves the chosen profile name to its childList key. For example, with
            // childList {5: "Teen"}, choosing "Teen" sets childId "5". The disable entry is not in
            // childList, so it leaves childId at "0".
            foreach (WinUser winUser in selectedUserList.Values)
            {
                winUser.setChildUser(selectedChild);
                winUser.setChildId("0");

                foreach (KeyValuePair<int, string> child in childList)
                {
                    if (winUser.getChildUser().Equals(child.Value))
                    {
                        winUser.setChildId(child.Key.ToString());
                        break;
                    }
                }
            }

            /* to create list of user maps to create, update and delete, this loop checks for all users with both same and different preferences
             */
            foreach (WinUser winUser in selectedUserList.Values)
            {
                winUser.setChildUser(selectedChild);

                // A childId of "0" means filtering is being turned off. A user with a cached
                // server map gets it deleted, and a user without one needs no call.
                if (winUser.getChildId() == "0")
                {
                    //delete user map code
                    requestUserMap userMap = new requestUserMap();
                    if (serverUserMaps.ContainsKey(winUser.getUserName()))
                    {
                        userMap.id = serverUserMaps[winUser.getUserName()].id;
                        userMap.name = serverUserMaps[winUser.getUserName()].name;
                        deleteUserMapList.Add(userMap);
                    }
                    else
                    {
                        status = AD_SUCCESS;
                    }
                   
                }
                else
                {
                    // A user who already has a server map gets an update carrying that map's
                    // server id. A user without one gets a create, which has no id.
                    if (serverUserMaps.ContainsKey(winUser.getUserName()))
                    {
                        //update user map code
                       
                            requestUserMap userMap = new requestUserMap();
                            if (serverUserMaps.ContainsKey(winUser.getUserName()))
                            {
                                userMap.id = serverUserMaps[winUser.getUserName()].id;
                                userMap.childId = winUser.getChildId();
                                userMap.email = winUser.getEmailId();
                                userMap.name = winUser.getUserName();
                                userMap.organisationUnit = winUser.getOrganisationUnit();
                                updateUserMapList.Add(userMap);
                            }
                            
                        
                    }
                    else
                    {
                        //create user map code
                        
                        
                            requestUserMap userMap = new requestUserMap();
                            userMap.childId = winUser.getChildId();
                            userMap.email = winUser.getEmailId();
                            userMap.name = winUser.getUserName();
                            userMap.organisationUnit = winUser.getOrganisationUnit();
                            createUserMapList.Add(userMap);
                        
                    }
                }
            }

            // The three calls run in order: delete, then update, then create. Each later call runs
            // only while status is still AD_SUCCESS. "000" means success, "001" is treated as an
            // expired login, and any other code sets the error status for that step. Calls that
            // have already succeeded are not undone.
            WindowsActiveDirectory activeDir = new WindowsActiveDirectory();
            if (deleteUserMapList.Count > 0)
            {
                DeleteExternalUserMappingResponse userMapDeleteResponse = activeDir.deleteExternalUserMapping(rIntegration, deleteUserMapList.ToArray());
                
                if (userMapDeleteResponse.getStatusCode() == "000")
                {
                    for (int i = 0; i < deleteUserMapList.Count(); i++)
                    {
                        // Removes cache entries by the map name copied from the cached server map.
                        // This drops the right entry only where that name equals the user-name key
                        // the entry is stored under.
                        serverUserMaps.Remove(deleteUserMapList.ElementAt(i).name);
                    }
                }
                else if (userMapDeleteResponse.getStatusCode().Equals("001"))
                {
                    status = AD_ERROR_LOGIN;
                }
                else
                {
                    status = AD_ERROR_USER_MAP_DELETE;
                }
            }

            if (status == AD_SUCCESS && updateUserMapList.Count > 0)
            {
                UpdateExternalUserMappingResponse userMapUpdateResponse = activeDir.updateExternalUserMapping(rIntegration, updateUserMapList.ToArray());

                if (userMapUpdateResponse.getStatusCode() == "000")
                {
                    responseUserMap[] updatedServerUserMaps = userMapUpdateResponse.userMaps;
                    for (int i = 0; i < updatedServerUserMaps.Count(); i++)
                    {

                        responseUserMap updatedUserMap = updatedServerUserMaps.ElementAt(i);
                        // Updates the cached entries in place, looked up by the name the server
                        // returns. If that name is not a cache key, the indexer throws, and the
                        // exception reaches RunWorkerCompleted as e.Error.
                        serverUserMaps[updatedUserMap.name].id = updatedUserMap.id;
                        serverUserMaps[updatedUserMap.name].organisationUnit = updatedUserMap.organisationUnit;
                        serverUserMaps[updatedUserMap.name].email = updatedUserMap.email;
                        serverUserMaps[updatedUserMap.name].childId = updatedUserMap.childId;
                        serverUserMaps[updatedUserMap.name].childName = updatedUserMap.childName;
                    }
                }
                else if (userMapUpdateResponse.getStatusCode().Equals("001"))
                {
                    status = AD_ERROR_LOGIN;
                }
                else
                {
                    status = AD_ERROR_USER_MAP_UPDATE;
                }
            }

            if (status == AD_SUCCESS && createUserMapList.Count > 0)
            {
                CreateExternalUserMappingResponse userMapCreateResponse = activeDir.createExternalUserMapping(rIntegration, createUserMapList.ToArray());

                if (userMapCreateResponse.getStatusCode() == "000")
                {
                    responseUserMap[] createdServerUserMaps = userMapCreateResponse.userMaps;
                    for (int i = 0; i < createdServerUserMaps.Count(); i++)
                    {
                        // Dictionary.Add throws if a returned name is already a key, so a create
                        // for a user who is already cached ends up as e.Error.
                        serverUserMaps.Add(createdServerUserMaps.ElementAt(i).name, createdServerUserMaps.ElementAt(i));
                    }
                }
                else if (userMapCreateResponse.getStatusCode().Equals("001"))
                {
                    status = AD_ERROR_LOGIN;
                }
                else
                {
                    status = AD_ERROR_USER_MAP_CREATE;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. On any of the save errors, or an exception in the save, the page
        /// stays open with the selection intact, so Save can be retried.
        /// </summary>
        private void changeWebFilter_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A save that threw has stored nothing for certain, so it is shown as failed.
            if (e.Error != null)
            {
                savingSettings.Content = "Error in Saving filter settings.! try again.!";
                return;
            }
            // The delete, update and create failures all show the same retry message, and the page
            // stays put.
            switch (status)
            {
                case AD_ERROR_USER_MAP_DELETE:
                    savingSettings.Content = "Error in Saving filter settings.! try again.!";
                    break;
                case AD_ERROR_USER_MAP_UPDATE:
                    savingSettings.Content = "Error in Saving filter settings.! try again.!";
                    break;
                case AD_ERROR_USER_MAP_CREATE:
                    savingSettings.Content = "Error in Saving filter settings.! try again.!";
                    break;
                case AD_ERROR_LOGIN:
                    NavigationService.Navigate(new Login("Session expired. Login again"));
                    break;

                case AD_SUCCESS:
                    // Empties the dictionary object the caller passed in, so that caller's
                    // selection is also empty afterwards.
                    selectedUserList.Clear();
                    NavigationService.Navigate(new SelectUsersNew(ref childList, ref rIntegration, ref serverUserMaps, false, userList, orgList));
                    break;
            }
        }

        /// <summary>
        /// Stores the shared references first and then builds the UI. InitializeComponent must run
        /// before the named elements backImage, UserNameLabel and ChildProfilePanel are used below.
        /// </summary>
        public ChangeWebFilter(ref Dictionary<string,responseUserMap> serverUserMaps, Dictionary<string, WinUser> selectedUserList, int noOfSelectedUsers, Dictionary<int, string> childList, requestIntegration ri, Dictionary<string, List<WinUser>> userList, Dictionary<string, OrganisationUnit> orgList)
        {
            this.childList = childList;
            this.selectedUserList = selectedUserList;
            this.serverUserMaps = serverUserMaps;
            this.rIntegration = ri;
            this.userList = userList;
            this.orgList = orgList;

            InitializeComponent();

            changeWebFilterBackgroundWorker.DoWork += new DoWorkEventHandler(this.changeWebFilter_Worker_DoWork);
            changeWebFilterBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.changeWebFilter_Worker_RunWorkerCompleted);
            
            ImageBrush backBrush = new ImageBrush();
            string backImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\ic_back.png";
            backBrush.ImageSource = new BitmapImage(new Uri(backImagePath));
            backImage.Fill = backBrush;
            // Picks the plural by count: 3 gives "3 users selected", 1 gives "1 user selected",
            // and 0 gives "0 user selected".
            if (noOfSelectedUsers > 1)
                UserNameLabel.Content = noOfSelectedUsers + " users selected";
            else
                UserNameLabel.Content = noOfSelectedUsers + " user selected";

            // The disable entry has no childList key, which is why the worker's lookup leaves its
            // childId at "0".
            childUserList.Add(" DISABLE WEB FILTERING");
            foreach (KeyValuePair<int, String> child in childList)
            {
                childUserList.Add(child.Value);
            }

            // i only tells the first row apart: row 0 gets no top margin, and every later row is
            // pushed down 21 pixels.
            int i = 0;
            foreach (string childUser in childUserList)
            {

                ChildProfilePanel.Orientation = Orientation.Vertical;
                Border border = new Border();
                border.BorderBrush = new SolidColorBrush(Colors.Silver);
                border.BorderThickness = new Thickness(1.0);
                border.Height = 35;
                border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                if( i == 0)
                    border.Margin = new Thickness(2, 0, 0, 0);
                else
                    border.Margin = new Thickness(2, 21, 0, 0);
                border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                border.Width = 520;
                border.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFEAF6F3");
                borderList.Add(border);
                RadioButton radioButton = new RadioButton();
                radioButton.Content = childUser;
                radioButton.SetValue(RadioButton.FontWeightProperty, FontWeights.SemiBold);
                radioButton.Height = 35;
                radioButton.Width = 482;
                radioButton.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                radioButton.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                // The loop variables border and radioButton are declared inside the loop, so each
                // handler captures its own row and highlights only that row.
                radioButton.Checked += delegate(object sender, RoutedEventArgs e)
                {
                    profile_checked(sender, e, border, radioButton);
                };


            
            radioButton.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF5E5F6F"); ;
            radioButton.FontSize = 15;
                radioButton.Cursor = System.Windows.Input.Cursors.Hand;
                radioButtonList.Add(radioButton);

                border.Child = radioButton;
                ChildProfilePanel.Children.Add(border);
                ChildProfilePanel.Width = 525;
                i++;

                
            }
        }
        //when user tries to go back 
        private void back_left_button_click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // While a save runs, the page stays, as the save changes the cache and then navigates.
            if (changeWebFilterBackgroundWorker.IsBusy)
                return;
            NavigationService.Navigate(new SelectUsersNew(ref childList, ref rIntegration, ref serverUserMaps, false,userList,orgList));
        }

        /// <summary>
        /// Does the same as the left back button and is likewise ignored while a save is running.
        /// </summary>
        private void back_right_button_click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (changeWebFilterBackgroundWorker.IsBusy)
                return;
            
               
                NavigationService.Navigate(new SelectUsersNew(ref childList, ref rIntegration, ref serverUserMaps, false,userList,orgList));
            
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
           
            // This message shows only while the save runs. It is replaced at once if no profile
            // has been chosen.
            savingSettings.Content = "Saving filter settings...please...wait";
            if (selectedChild == null)
            {
                savingSettings.Content = "Select a filter profile to apply";
                return;
            }

            // RunWorkerAsync throws if the worker is already busy, so a second click during a save
            // does nothing.
            if (!changeWebFilterBackgroundWorker.IsBusy)
                changeWebFilterBackgroundWorker.RunWorkerAsync();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling is ignored while a save is running, for the same reason as the back
            // buttons.
            if (changeWebFilterBackgroundWorker.IsBusy)
                return;
            NavigationService.Navigate(new SelectUsersNew(ref childList, ref rIntegration, ref serverUserMaps, false,userList,orgList));
        }

      
        private void profile_checked(object sender, RoutedEventArgs e, Border border, RadioButton radioButton)
        {
            // Stores the row's label text. The worker compares this text to the childList values
            // to find the profile id.
            selectedChild = radioButton.Content.ToString();
            // The checked row gets the highlight colour (168, 223, 212). The loop below resets
            // every other row to (234, 246, 243), which matches the initial #FFEAF6F3 background.
            Color color = Colors.Blue;
            color.A = 255;
            color.R = 168;
            color.G = 223;
            color.B = 212;
            border.Background = new SolidColorBrush(color);
            radioButton.Background = new SolidColorBrush(color);

            foreach (Border otherBorder in borderList)
            {
                if (otherBorder != border)
                {
                    Color defaultColor = Colors.Blue;
                    defaultColor.A = 255;
                    defaultColor.R = 234;
                    defaultColor.G = 246;
                    defaultColor.B = 243;
                    otherBorder.Background = new SolidColorBrush(defaultColor);
                }
            }
            // Each radio button sits in its own Border, so WPF's parent-based grouping puts each
            // one in a separate group. Unchecking the others here is what keeps only one row
            // checked.
            foreach (RadioButton button in radioButtonList)
            {
                if (button != radioButton)
                {
                    button.IsChecked = false;
                }
            }  
        }

    }
}
