/*
 * Shows the web-filter state of one selected Windows user and loads the child profiles and the
 * user-to-child map from the service while none are held yet. The constructor sets images, labels
 * and a provisional slider value from the user's child id, then checks loadChildListCheckBox. The
 * Checked handler of that box fetches children into the shared childList and fetches the user map.
 * It then rewrites each WinUser's child id, child name and index and sets the final slider state.
 * The back and configure handlers record the activity time and navigate away, passing the same
 * user list and childList on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Timers;
using System.IO;
using System.ServiceProcess;

namespace TelroTor
{
    public partial class SetupValtedorFilter : System.Windows.Controls.Page
    {
        private String imagePath;
        private WinUser winUser;  
        private List<WinUser> winUserList; 
		private DateTime lastActivityTime;																	//STORES LAST USERS ACTIVITY
        private Button selectedNodeButton;                                                                  
        private Brush previousBrush;
        /// <summary>
        /// Unlike the helpers in ReplaceDevice, a separator at index 0 is honoured here:
        /// before(",Anna", ",") gives "" as the leading field and after gives "Anna". Only a
        /// missing separator yields an empty string.
        /// </summary>
        public string before(string input, string pos)
        {
            int currentPos = input.IndexOf(pos);
            if (currentPos == -1)
                return "";
            else
                return input.Substring(0, currentPos);
        }
        /// <summary>
        /// For a last entry without a closing ';', this returns "", which is what ends both parse
        /// loops below.
        /// </summary>
        public string after(string input, string pos)
        {
            int currentPos = input.IndexOf(pos);
            if (currentPos == -1)
                return "";
            else
                return input.Substring(currentPos + pos.Length);
        }
        /// <summary>
        /// Static, so every instance shares it. It is set to 100 when the selected user is filtered
        /// and to 0 otherwise, including the loading case where the slider itself shows 50.
        /// webSliderStateChanged is set to true with every such update and is only ever set to true
        /// here.
        /// </summary>
        public static int webSliderState = 0;
        public static Boolean webSliderStateChanged = false;
        /// <summary>
        /// The constructor replaces this with the caller's dictionary, so children added by
        /// loadChildListCheckBox_Checked land in that same instance. That instance is then handed
        /// on to SelectUserNew and ChangeWebFilterNew.
        /// </summary>
        private Dictionary<String, ChildInfo> childList = new Dictionary<string, ChildInfo>();
        Button previousButton = null;
        public SetupValtedorFilter(List<WinUser> wUserList, WinUser wUser, String imagePath, Dictionary<String, ChildInfo> childList, DateTime lastActivity)
        {
            this.winUser        = wUser;                     
            this.imagePath      = imagePath;                                                                
            this.winUserList    = wUserList;                                                               
            this.childList      = childList;
			this.lastActivityTime = lastActivity;
            InitializeComponent();

            ImageBrush brush2           = new ImageBrush();
            ImageBrush brush            = new ImageBrush();

            // Icons are read from the Images folder under the application base directory.
            // imagePath must also be absolute, because new Uri(string) rejects relative paths.
            String imgPath = AppDomain.CurrentDomain.BaseDirectory + "Images" + "\\" + "ic_back.png";
            brush.ImageSource           = new BitmapImage(new Uri(imgPath));
            backImage.Fill              = brush;

            imgPath                     = AppDomain.CurrentDomain.BaseDirectory + "Images" + "\\" + "ic_webfilter.png";
            web_filter_image.Source = new BitmapImage(new Uri(imgPath));
            
             selectedUserLabel.Content     = winUser.getUserName();
             selectedUserType.Content      = winUser.getUserType();

             brush2.ImageSource = new BitmapImage(new Uri(imagePath));
             selectedUserImage.Fill      = brush2;

             // A child id of "-1" shows the loading state with the slider at 50. Each branch sets
             // loadChildListCheckBox checked, and because the Checked handler is wired in XAML
             // this starts loadChildListCheckBox_Checked while the page is still being built.
             if (winUser.getChildId().Equals("-1"))
             {
                 webFilterStatus.Content = "loading...please wait";
                 SetupValtedorFilter.webSliderStateChanged = true;
                 webSlider.Value             = 50;                                
                 SetupValtedorFilter.webSliderState = 0;
                 webSlider.IsEnabled         = false;
                 loadChildListCheckBox.IsChecked         = true;
             }
             else if (winUser.getChildUser().Equals("") || winUser.getChildId().Equals("0"))
             {
                 webFilterStatus.Content     = "Web is not filtered";
                 SetupValtedorFilter.webSliderStateChanged = true;
                 webSlider.Value             = 0;
                 SetupValtedorFilter.webSliderState = 0;
                 webSlider.IsEnabled         = false;
                 loadChildListCheckBox.IsChecked         = true;
             }
             else
             {
                 webFilterStatus.Content     = "Web is filtered";
                 SetupValtedorFilter.webSliderStateChanged = true;
                 webSlider.Value             = 100;
                 SetupValtedorFilter.webSliderState = 100;
                 webSlider.IsEnabled         = false;
                 loadChildListCheckBox.IsChecked         = true;
             }
        }
        private void back_left_button_click(object sender, MouseButtonEventArgs e)
        {
			// Each navigation stamps lastActivityTime with the current time and passes it on with
			// the user list and childList.
			lastActivityTime = DateTime.Now;
            NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
        }
        private void back_right_button_click(object sender, MouseButtonEventArgs e)
        {
			lastActivityTime = DateTime.Now;
            NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
        }
        private void select_user_click(object sender, RoutedEventArgs e)
        {
			lastActivityTime = DateTime.Now;
            NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
        }
        private void web_slider_value_changed(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }
        private void app_blocker_slider_value_changed(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }
        private void web_configure_left_down(object sender, MouseButtonEventArgs e)
        {
			lastActivityTime = DateTime.Now;
            NavigationService.Navigate(new ChangeWebFilterNew(winUserList, winUser, imagePath, childList, lastActivityTime));
        }
        private void web_configure_right_down(object sender, MouseButtonEventArgs e)
        {
			lastActivityTime = DateTime.Now;
            NavigationService.Navigate(new ChangeWebFilterNew(winUserList, winUser, imagePath, childList, lastActivityTime));
        }
        /// <summary>
        /// When childList already holds entries, this unchecks the box and returns at once, so
        /// neither command runs and winUserList is left as it is. Unchecking raises Unchecked, not
        /// Checked, so the handler is not re-entered.
        /// </summary>
        private void loadChildListCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (this.childList.Count > 0)
            {
                loadChildListCheckBox.IsChecked = false;
                return;
            }
            ChildListCommand childListCommand;
            CommandResponse response;
            childListCommand = new ChildListCommand();
            response          = childListCommand.execute();

            String childListString    = response.getArgumentForIndex("ChildList");
            Dictionary<String, String> userToElranexMap = new Dictionary<String, String>();

            String remaining=childListString;
            String entry, filterCode, mapKey, mappedChildId;
            ChildInfo childInfo;
            String filterLevel;
            try
            {
                // Expects uuid,name,age,filterCode,thumbnail entries, each ended by ';', or
                // "EMPTY" for none. Trace for "c1,Anna,9,5,pic.png;": UUID c1, name Anna, age 9,
                // code 5, thumbnail pic.png, and then remaining becomes empty.
                while (remaining.Length != 0 && !remaining.Equals("EMPTY"))
                {
                    childInfo = new ChildInfo();
                    entry = before(remaining, ";");                       //ElranexUUID
                    childInfo.setUUID(before(entry, ","));
                    entry = after(entry, ",");
                    childInfo.setName(before(entry, ","));          //Name
                    entry = after(entry, ",");
                    childInfo.setAge(before(entry, ","));           //Age
                    entry = after(entry, ",");
                    filterCode = before(entry, ",");
                    entry = after(entry, ",");
                    childInfo.setThumbnail(entry);                  //Thumbnail img
                    // An entry with an empty name is only logged; it is not added to childList.
                    if (childInfo.getName().Length != 0)
                    {
                        // Codes 4 to 7 map to named levels, and 8 or any other code falls back to
                        // Custom. Code 5 in the trace above gives Strict.
                        filterLevel = "Custom";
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
                        childInfo.setFilterLevel(filterLevel);
                        // A repeated UUID makes Add throw. The catch below then logs it, and that
                        // entry and every one after it are dropped while earlier ones stay in
                        // childList.
                        this.childList.Add(childInfo.getUUID(), childInfo);
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist adding id & name " + childInfo.getUUID() + " " + childInfo.getName() + Environment.NewLine);
                    }
                    else
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist childname empty " + Environment.NewLine);
                    remaining = after(remaining, ";");
                }
            }
            catch (Exception ex)
            {
                // Log lines go to WeldaRelLog.txt, relative to the current working directory.
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist ex " + ex.Message + Environment.NewLine);
            }


            GetSysElranexUserMapCommand getSysElranexUserMapCommand;            
            getSysElranexUserMapCommand    = new GetSysElranexUserMapCommand();
            response                    = getSysElranexUserMapCommand.execute();

            childListString             = response.getArgumentForIndex("UserMap");

            // 1 when the service reports filtering disabled.
            Int32 isFilterDisabled = 0;
            // "Disabled" marks filtering as switched off. Otherwise the text is a series of
            // key,childId pairs, each ended by ';'.
            if (childListString.Equals("Disabled"))
            {
                isFilterDisabled = 1;
            }
            else
            {
                // This loop is outside any try, so a repeated key makes Dictionary.Add throw out
                // of the handler.
                while (childListString.Length != 0)
                {
                    entry = before(childListString, ";");
                    mapKey = before(entry, ",");
                    mappedChildId = after(entry, ",");
                    userToElranexMap.Add(mapKey, mappedChildId);
                    childListString = after(childListString, ";");
                }
            }
            
            String childId;
            Int32 index = 0;
            // Each user's current child id is used as the lookup key into userToElranexMap and is
            // then overwritten with the mapped child id. A user is marked filtered only when both
            // lookups succeed.
            for (Int32 i = 0; i < winUserList.Count; i++)
            {
                // With filtering disabled, every user is cleared, and the status and slider are
                // reset on each pass whichever user is selected.
                if (isFilterDisabled == 1)
                {
                    winUserList[i].setChildId("0");
                    winUserList[i].setChildUser(" DISABLE WEB FILTERING");
                    webFilterStatus.Content = "Web is not filtered";
                    SetupValtedorFilter.webSliderStateChanged = true;
                    webSlider.Value = 0;
                    SetupValtedorFilter.webSliderState = 0;
                    
                }
                else
                {

                    try
                    {
                        // The mapped child id is written back before the childList lookup; if that
                        // second lookup throws, the catch overwrites it with "0". Example: a user
                        // holding u7, with map entry u7,c1; and child c1 named Anna, ends with id
                        // c1 and child user Anna. The slider goes to 100 if that user is the
                        // selected one.
                        childId = userToElranexMap[winUserList[i].getChildId()];
                        winUserList[i].setChildId(childId);
                        winUserList[i].setChildUser(childList[childId].getName());
                        if (winUser.getUserSid().Equals(winUserList[i].getUserSid()) == true)
                        {
                            webFilterStatus.Content = "Web is filtered";
                            SetupValtedorFilter.webSliderStateChanged = true;
                            webSlider.Value = 100;
                            SetupValtedorFilter.webSliderState = 100;
                        }
                    }
                    catch (KeyNotFoundException)
                    {
                        winUserList[i].setChildId(Convert.ToString(0));
                        winUserList[i].setChildUser(" DISABLE WEB FILTERING");
                        // Only the selected user's SID drives the status label and slider; other
                        // users just get their fields reset.
                        if (winUser.getUserSid().Equals(winUserList[i].getUserSid()) == true)
                        {
                            webFilterStatus.Content = "Web is not filtered";
                            SetupValtedorFilter.webSliderStateChanged = true;
                            webSlider.Value = 0;
                            SetupValtedorFilter.webSliderState = 0;
                        }

                    }
                }
                // Indexes follow list order from 0, and every user's app-blocker status is reset
                // to false.
                winUserList[i].setIndex(index);
                winUserList[i].setAppBlockerStatus(false);
                index++;
            }            
            // Unchecking leaves the box ready to raise Checked again.
            loadChildListCheckBox.IsChecked = false;
        }
    }
}
