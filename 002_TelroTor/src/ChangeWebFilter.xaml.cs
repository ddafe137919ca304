/*
 * Page that links one Windows account to a filtering profile, or to no filtering. The constructor
 * puts a ' DISABLE WEB FILTERING' entry ahead of the child names and shows them three at a time in
 * three radio slots. load_more_click pages through the rest, and the checked handlers keep a
 * single slot selected and highlighted. Saving sends the account's SID and the chosen child key to
 * the service. Whatever the outcome, the page then returns to SetupValtedorFilter with the state
 * it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Net.NetworkInformation;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for ChangeWebFilter.xaml
    /// </summary>
    public partial class ChangeWebFilter : Page
    {
               /// <summary>
               /// Fields are passed on unchanged to SetupValtedorFilter on every navigation, so the
               /// calling page gets back the same user list, selected user, image path and child
               /// list.
               /// </summary>
               private WinUser winUser;
        private string imagePath;
        private List<WinUser> winUserList;
        private DateTime lastActivityTime;
        /// <summary>
        /// Labels in display order: the disable entry at index 0, then child names in dictionary
        /// order.
        /// </summary>
        private List<string> childUserList = new List<string>();
        /// <summary>
        /// Keyed by child id; save_Click sends the key, while the value's name is what is shown and
        /// matched.
        /// </summary>
        private Dictionary<string, ChildInfo> childList = new Dictionary<string, ChildInfo>();

         /// <summary>
         /// Count of entries already shown; load_more_click uses it both as how many entries to
         /// skip and, modulo 3, as the slot selector.
         /// </summary>
         public int currentChildUserIndex;

         /// <summary>
         /// Returns the text before the first pos, or empty when pos is missing or at position 0;
         /// before("a;b", ";") gives "a".
         /// </summary>
         public string before(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1 || index == 0) return "";
            return input.Substring(0, index);
        }

        /// <summary>
        /// Returns the text after the first pos, with the same empty result when pos is missing or
        /// at position 0; after("a;b", ";") gives "b" but after(";b", ";") gives "".
        /// </summary>
        public string after(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1 || index == 0) return "";
            return input.Substring(index + pos.Length);
        }
        public ChangeWebFilter(List<WinUser> wUserList, WinUser winUser, string imagePath, Dictionary<string, ChildInfo> childList, DateTime lastActivity)
        {
            this.winUser = winUser;
            this.imagePath = imagePath;
            this.childList = childList;
            winUserList = wUserList;
            lastActivityTime = lastActivity;
            
            InitializeComponent();

            ImageBrush backImg = new ImageBrush();
            string back = AppDomain.CurrentDomain.BaseDirectory + @"Images\ic_back.png";
            backImg.ImageSource = new BitmapImage(new Uri(back));
            backImage.Fill = backImg;
            UserNameLabel.Content = winUser.getUserName();

            // The leading space stays in the stored label, and this entry always takes the first
            // slot, so the list never has fewer than one entry.
            childUserList.Add(" DISABLE WEB FILTERING");
            foreach (var item in childList)
            {
                this.childUserList.Add(item.Value.getName());
            }
            // With only the disable entry, slots 2 and 3 and their borders are hidden; with one
            // child, only slot 3 is hidden.
            if (childUserList.Count == 1)
            {
                border2.Visibility = System.Windows.Visibility.Hidden;
                filterProfile2.Visibility = System.Windows.Visibility.Hidden;
                border3.Visibility = System.Windows.Visibility.Hidden;
                filterProfile3.Visibility = System.Windows.Visibility.Hidden;
            }
            if (childUserList.Count == 2)
            {
                border3.Visibility = System.Windows.Visibility.Hidden;
                filterProfile3.Visibility = System.Windows.Visibility.Hidden;
            }
            // Paging is offered only when there are more entries than the three slots.
            if (childUserList.Count() > 3)
                loadMoreChildUsersButton.Visibility = System.Windows.Visibility.Visible;
            else
                loadMoreChildUsersButton.Visibility = System.Windows.Visibility.Hidden;


            // Fills slots 1 to 3 from the start of the list; with five entries, entries 0 to 2 are
            // shown and the index ends at 3, ready for load_more_click.
            foreach (var item in childUserList)
            {

                if (currentChildUserIndex % 3 == 0)
                {
                    filterProfile1.Content = item;
                    // Matching is a substring test against the account's stored child user, so any
                    // label that contains that name gets checked.
                    if (item.Contains(winUser.getChildUser()))
                    {
                        filterProfile1.IsChecked = true;
                    }
                }
                else if (currentChildUserIndex % 3 == 1)
                {
                    filterProfile2.Content = item;
                    if (item.Contains(winUser.getChildUser()))
                    {
                        filterProfile2.IsChecked = true;
                    }
                }
                else if (currentChildUserIndex % 3 == 2)
                {
                    filterProfile3.Content = item;
                    if (item.Contains(winUser.getChildUser()))
                    {
                        filterProfile3.IsChecked = true;
                    }
                }

                currentChildUserIndex++;
                if (currentChildUserIndex == 3)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Both back buttons and Cancel leave without saving; they only refresh the activity time
        /// and hand the unchanged state back to SetupValtedorFilter.
        /// </summary>
        private void back_left_button_click(object sender, MouseButtonEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            NavigationService.Navigate(new SetupValtedorFilter(winUserList, winUser, imagePath, childList, lastActivityTime));
        }

        private void back_right_button_click(object sender, MouseButtonEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            NavigationService.Navigate(new SetupValtedorFilter(winUserList, winUser, imagePath, childList, lastActivityTime));
        }

        /// <summary>
        /// Takes the first checked slot's label as the child user, resolves it to a child id, sends
        /// the mapping to the service and returns to SetupValtedorFilter.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            // If no slot is checked, the account's earlier child user is kept and used in the
            // lookup below.
            if (filterProfile1.IsChecked.Value == true)
            {
                this.winUser.setChildUser(filterProfile1.Content.ToString());
            }
            else if (filterProfile2.IsChecked.Value == true)
            {
                this.winUser.setChildUser(filterProfile2.Content.ToString());
            }
            else if (filterProfile3.IsChecked.Value == true)
            {
                this.winUser.setChildUser(filterProfile3.Content.ToString());
            }

            // 0 is the id sent when no child name matches, which is the case for the disable entry
            // unless a child has exactly that name.
            this.winUser.setChildId("0");

            foreach (var item in childList)
            {
                // The lookup is an exact name match, unlike the substring match used when filling
                // the slots.
                if (winUser.getChildUser().Equals(item.Value.getName()))
                {
                    winUser.setChildId(item.Key.ToString());
                    break;
                }
            }

                        SetSysElranexUserMapCommand setSysElranexUserCommand = new SetSysElranexUserMapCommand();
            // One mapping entry: the SID, then the child id, ended by ';'; with child key 7 this
            // is the SID followed by ",7;".
            string userMapString = winUser.getUserSid() + "," + winUser.getChildId() + ";";
            setSysElranexUserCommand.setArgument("UserMap", userMapString);
            CommandResponse setSysElranexUserResponse = setSysElranexUserCommand.execute();
            // On a non-success reply the local selection is cleared, so the next page does not
            // show a mapping the service did not accept.
            if (setSysElranexUserResponse.getStatus() != (int)ResponseStatus.COMMAND_SUCCESS)
            {
                winUser.setChildId("");
                winUser.setChildUser("");
            }

            NavigationService.Navigate(new SetupValtedorFilter(winUserList, winUser, imagePath, childList, lastActivityTime));
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            NavigationService.Navigate(new SetupValtedorFilter(winUserList, winUser, imagePath, childList, lastActivityTime));
        }

        /// <summary>
        /// Checking slot 1 unchecks the other two, which gives single selection across three
        /// separate buttons, and paints slot 1 in the highlight colour.
        /// </summary>
        private void profile1_checked(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            // Only the assigned channels matter, since all four overwrite the starting colour:
            // opaque (168, 223, 212) for the chosen slot and (234, 246, 243) for the others.
            System.Windows.Media.Color newColor = Colors.Green;
            newColor.A = 255;
            newColor.R = 168;
            newColor.G = 223;
            newColor.B = 212;
            border1.Background = new SolidColorBrush(newColor);
            filterProfile1.Background = new SolidColorBrush(newColor);
            filterProfile2.IsChecked = false;
            filterProfile3.IsChecked = false;
            System.Windows.Media.Color resetColor = Colors.Blue;
            resetColor.A = 255;
            resetColor.R = 234;
            resetColor.G = 246;
            resetColor.B = 243;
            border2.Background = new SolidColorBrush(resetColor);
            border3.Background = new SolidColorBrush(resetColor);

        }

        /// <summary>
        /// Same as profile1_checked, with slot 2 chosen.
        /// </summary>
        private void profile2_checked(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            System.Windows.Media.Color newColor = Colors.Green;
            newColor.A = 255;
            newColor.R = 168;
            newColor.G = 223;
            newColor.B = 212;
            border2.Background = new SolidColorBrush(newColor);
            filterProfile2.Background = new SolidColorBrush(newColor);
            filterProfile1.IsChecked = false;
            filterProfile3.IsChecked = false;
            System.Windows.Media.Color resetColor = Colors.Blue;
            resetColor.A = 255;
            resetColor.R = 234;
            resetColor.G = 246;
            resetColor.B = 243;
            border1.Background = new SolidColorBrush(resetColor);
            border3.Background = new SolidColorBrush(resetColor);

        }

        /// <summary>
        /// Same as profile1_checked, with slot 3 chosen.
        /// </summary>
        private void profile3_checked(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            System.Windows.Media.Color newColor = Colors.Green;
            newColor.A = 255;
            newColor.R = 168;
            newColor.G = 223;
            newColor.B = 212;
            border3.Background = new SolidColorBrush(newColor);
            filterProfile3.Background = new SolidColorBrush(newColor);
            filterProfile1.IsChecked = false;
            filterProfile2.IsChecked = false;
            System.Windows.Media.Color resetColor = Colors.Blue;
            resetColor.A = 255;
            resetColor.R = 234;
            resetColor.G = 246;
            resetColor.B = 243;
            border1.Background = new SolidColorBrush(resetColor);
            border2.Background = new SolidColorBrush(resetColor);

        }

        /// <summary>
        /// Shows the next three entries after the currentChildUserIndex entries already shown,
        /// wrapping to the start once the end of the list is reached.
        /// </summary>
        private void load_more_click(object sender, RoutedEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            // prev counts the entries to skip; childUserCount remembers where this page starts, so
            // the loop can stop after three more.
            int prev = currentChildUserIndex;
            int childUserCount = currentChildUserIndex;
            // Cleared first so that only a match among the newly shown labels stays checked.
            filterProfile1.IsChecked = filterProfile2.IsChecked = filterProfile3.IsChecked = false;
            foreach (var item in childUserList)
            {
                if (prev > 0)
                {
                    prev--;
                    continue;
                }
                // The slot comes from the absolute index modulo 3, so entry 3 goes to slot 1 and
                // entry 4 to slot 2.
                if (currentChildUserIndex % 3 == 0)
                {
                    filterProfile1.Content = item;
                    if (item.Contains(winUser.getChildUser()))
                    {
                        filterProfile1.IsChecked = true;
                    }
                }
                else if (currentChildUserIndex % 3 == 1)
                {
                    filterProfile2.Content = item;
                    if (item.Contains(winUser.getChildUser()))
                    {
                        filterProfile2.IsChecked = true;
                    }
                }
                else if (currentChildUserIndex % 3 == 2)
                {
                    filterProfile3.Content = item;
                    if (item.Contains(winUser.getChildUser()))
                    {
                        filterProfile3.IsChecked = true;
                    }
                }
                currentChildUserIndex++;

                // Trace with five entries and index 3: entries 3 and 4 are shown, the index
                // reaches 5 and wraps to 0, and the next click starts again from the disable
                // entry.
                if (currentChildUserIndex >= this.childUserList.Count)
                {
                    currentChildUserIndex = 0;
                    break;
                }
                // Otherwise the loop stops after three entries, leaving the index at the start of
                // the next page.
                if (currentChildUserIndex >= (childUserCount + 3))
                {
                    break;
                }
            }
        }
    }
}
