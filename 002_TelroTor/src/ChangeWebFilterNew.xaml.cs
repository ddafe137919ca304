/*
 * Builds a WPF page that shows one choice labelled "DISABLE WEB FILTERING" and one card for each
 * child profile, lets the user pick one for a Windows account, and saves that account-to-child
 * mapping. The constructor builds every card in code inside ChildProfilePanel. It records each
 * card's border, radio ellipse and tick in parallel lists, which userClicked walks to move the
 * highlight. save_Click either opens a confirmation page or fills a SetSysElranexUserMapCommand
 * and runs it on a BackgroundWorker. The worker's completion handler then goes to a success page,
 * or shows an error and sets errorInSavingSettings. The back and save handlers share
 * lastActivityTime, send the user to Login after 15 idle minutes, and use errorInSavingSettings to
 * choose which user and child lists to pass back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.ServiceProcess;
using System.Net.NetworkInformation;
using System.Management;
using System.Windows.Threading;
using System.IO;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for ChangeWebFilterNew.xaml
    /// </summary>
    public partial class ChangeWebFilterNew : Page
    {
        public int currentChildUserIndex;
        /// <summary>
        /// The account whose filter is being changed. save_Click changes its child user and child
        /// id before the command runs.
        /// </summary>
        WinUser winUser;
        string imagePath;
        List<WinUser> winUserList;
        /// <summary>
        /// Objects built with WinUser(item) from the incoming list in the constructor. The back
        /// handlers pass these on instead of winUserList when a save has failed.
        /// </summary>
        List<WinUser> existingWinUserSettingsList;
        string selectedChild;
        /// <summary>
        /// Child profiles keyed by child id. save_Click writes the matching key into the user map,
        /// and every card looks up its thumbnail, age and filter level here by name.
        /// </summary>
        Dictionary<string, ChildInfo> childList;
        /// <summary>
        /// Time of the last user action on this page. The back and save handlers compare it with
        /// now to apply the 15-minute timeout, and it is handed on to the next page.
        /// </summary>
        DateTime lastActivityTime;

        /// <summary>
        /// Returns the text before the first occurrence of pos. When pos is missing, the result
        /// is "" and not the whole input.
        /// </summary>
        public string before(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1)
                return "";
            return input.Substring(0, index);
        }

        /// <summary>
        /// Returns the text after the first occurrence of pos. When pos is missing, the result is
        /// "". So after("(12,34)", "(") gives "12,34)".
        /// </summary>
        public string after(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1)
                return "";
            return input.Substring(index + pos.Length);
        }

        /// <summary>
        /// Click handler bound to a card's radio ellipse. It marks that card as selected, resets
        /// every other card, and records the chosen name for save_Click. The ellipse, tick, border
        /// and label are captured per card in the constructor, so the handler changes only controls
        /// that belong to the clicked card.
        /// </summary>
        private void userClicked(object sender, RoutedEventArgs e, Ellipse radioImage, Ellipse tickImage, Border border, Label childName)
        {
            tickImage.Visibility = Visibility.Visible;
            // A selection exists from here on, so saving becomes possible.
            saveButton.IsEnabled = true;
            // All image files come from the Images folder under the application's base directory.
            String imagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\oval.png";
            ImageBrush myImageBrush = new ImageBrush();
            myImageBrush.ImageSource = new BitmapImage(new Uri(imagePath));
            radioImage.Fill = myImageBrush;
            // The label holds the full, untruncated child name (or the disable choice), so
            // selectedChild matches the names in childList even when the visible name was
            // shortened.
            selectedChild = childName.Content.ToString();
            Color c = Colors.Green;
            // Every channel is overwritten, so the Colors.Green start value has no effect. ARGB
            // 255,254,246,255 is the same colour as "#FFFEF6FF", the background the constructor
            // gives the preselected card.
            c.A = 255; c.R = 254; c.G = 246; c.B = 255;
            border.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEBBE2");
            border.Background = new SolidColorBrush(c);
            // The parallel lists hold one entry per card, so comparing by reference leaves only
            // the clicked card highlighted.
            foreach (Border otherBorder in borderList)
            {
                if (otherBorder != border)
                {
                    otherBorder.Background = new SolidColorBrush(Colors.White);
                    otherBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFFFF");
                }
            }
            foreach (Ellipse otherRadioImage in radioImageList)
            {
                if (otherRadioImage != radioImage)
                {
                    String emptyOvalPath = AppDomain.CurrentDomain.BaseDirectory + "Images\\ovalempty.png";
                    ImageBrush emptyOvalBrush = new ImageBrush();
                    emptyOvalBrush.ImageSource = new BitmapImage(new Uri(emptyOvalPath));
                    otherRadioImage.Fill = emptyOvalBrush;
                }
            }
            foreach (Ellipse otherTickEllipse in tickEllipseList)
            {
                if (otherTickEllipse != tickImage)
                {
                    otherTickEllipse.Visibility= Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Takes the user list, the account to edit, that account's image path, the child profiles
        /// and the last activity time. It then builds one card for each entry of childUserList: a
        /// radio ellipse, a tick, a profile picture or coloured initial, the name, the age and the
        /// filter level.
        /// </summary>
        public ChangeWebFilterNew(List<WinUser> wUserList, WinUser winUser, string imagePath, Dictionary<string, ChildInfo> childList, DateTime lastActivity)
        {
            // These copies are taken before anything can change the user objects, so a failed save
            // can still return the earlier settings.
            existingWinUserSettingsList = new List<WinUser>(wUserList.Count);
            wUserList.ForEach(delegate(WinUser item)
            {
                existingWinUserSettingsList.Add(new WinUser(item));
            });
            // This is the same dictionary object as childList, so existingChildList and childList
            // always show the same contents.
            existingChildList = childList;
            this.winUser = winUser;
            this.imagePath = imagePath;
            this.childList = childList;
            // A new list object that holds the same WinUser references, including any changes
            // save_Click makes to winUser if it is among them.
            this.winUserList = new List<WinUser>(wUserList);
            this.lastActivityTime = lastActivity;
            // Named XAML elements such as backImage, selectedUserLabel and ChildProfilePanel exist
            // only after this call, so everything below must run after it.
            InitializeComponent();
            // The handlers are attached once, here. Each save reuses the same worker.
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;

            String backImage = AppDomain.CurrentDomain.BaseDirectory + "Images\\backImage.png";
            ImageBrush backimgBrush = new ImageBrush();
            backimgBrush.ImageSource = new BitmapImage(new Uri(backImage));
            this.backImage.Fill = backimgBrush;
            ImageBrush myImageBrush = new ImageBrush();
            selectedUserLabel.Content = winUser.getUserName();
            // Names longer than 9 characters show their first 8 characters plus "...". For
            // example, "Administrator" (13 characters) shows as "Administ...", and the tooltip
            // below shows the full name.
            if (winUser.getUserName().Length <= 9)
                selectedUserLabel.Content = winUser.getUserName();
            else
                selectedUserLabel.Content = winUser.getUserName().Substring(0, 8)+"...";
            ToolTip selectedUserTip = new ToolTip();
            selectedUserTip.FontSize = 12;
            selectedUserTip.SetValue(System.Windows.Controls.ToolTip.FontWeightProperty, FontWeights.Normal);
            selectedUserTip.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF191919");
            selectedUserTip.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFAFAFA");
            Thickness uiTipThickness = new Thickness(1);
            selectedUserTip.BorderThickness = uiTipThickness;
            selectedUserTip.HasDropShadow = true;
            selectedUserTip.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDBDBDB");
            selectedUserTip.Content = winUser.getUserName();
            selectedUserTip.VerticalOffset = 0;
            selectedUserTip.HorizontalOffset = 10;
            selectedUserTip.HorizontalAlignment = HorizontalAlignment.Left;
            selectedUserTip.HorizontalContentAlignment = HorizontalAlignment.Left;
            selectedUserTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            selectedUserTip.VerticalAlignment = VerticalAlignment.Top;
            selectedUserTip.VerticalContentAlignment = VerticalAlignment.Top;
            // The tooltip is needed only when the label was shortened, which matches the
            // 9-character rule above.
            if (winUser.getUserName().Length <= 9)
                selectedUserTip.Visibility = Visibility.Hidden;
            selectedUserLabel.ToolTip = selectedUserTip;
            selectedUserType.Content = winUser.getUserType();
            myImageBrush.ImageSource = new BitmapImage(new Uri(imagePath));
            selectedUserImage.Fill = myImageBrush;
            // The disable choice is always the first card. The children follow in the dictionary's
            // enumeration order.
            childUserList.Add("DISABLE WEB FILTERING");
            foreach (KeyValuePair<string, ChildInfo> item in childList)
            {
                childUserList.Add(item.Value.getName());
            }
            // Only the first card (counter 0) gets a zero top margin. Every later card gets 20,
            // which spaces the stacked cards.
            int childUserCounter = 0;
            foreach (String childUser in childUserList)
            {
                ChildProfilePanel.Orientation = Orientation.Vertical;
                Border border = new Border();
                border.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFFFF");
                border.BorderThickness = new Thickness(2);
                border.Height = 121;
                border.HorizontalAlignment = HorizontalAlignment.Left;
                if (childUserCounter == 0)
                    border.Margin = new Thickness(2, 0, -20, 0);
                else
                    border.Margin = new Thickness(2, 20, -20, 0);
                border.Padding = new Thickness(0);
                border.VerticalAlignment = VerticalAlignment.Top;
                border.Width = 489;
                border.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFFFF");
                borderList.Add(border);

                // Stays "" when no child has this name, which is the case for the disable card.
                // The picture branches below then use the default image.
                String selectedThumbnail = "";
                // Children are matched by display name. If two children share a name, the first
                // one found wins.
                foreach (KeyValuePair<string, ChildInfo> item in childList)
                {
                    KeyValuePair<string, ChildInfo> entry = item;
                    if (entry.Value.getName().Equals(childUser))
                    {
                        selectedThumbnail = entry.Value.getThumbnail();
                        break;
                    }
                }
                WrapPanel wrapPanelChild = new WrapPanel();
                wrapPanelChild.Height = 121;
                wrapPanelChild.Width = 500;
                Ellipse radioImage = new Ellipse();
                radioImage.Height = 30;
                radioImage.Width = 30;
                // Preselects the card that matches the account's current child: highlighted border
                // and a filled radio image.
                if (childUser.Equals(winUser.getChildUser()))
                {
                    border.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFEF6FF");
                    border.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEBBE2");
                    String imagepath = AppDomain.CurrentDomain.BaseDirectory + "Images\\oval.png";
                    ImageBrush ovalBrush = new ImageBrush();
                    ovalBrush.ImageSource = new BitmapImage(new Uri(imagepath));
                    radioImage.Fill = ovalBrush;
                }
                else
                {
                    String imagepath = AppDomain.CurrentDomain.BaseDirectory + "Images\\ovalempty.png";
                    ImageBrush ovalBrush = new ImageBrush();
                    ovalBrush.ImageSource = new BitmapImage(new Uri(imagepath));
                    radioImage.Fill = ovalBrush;
                }
                // Child id "0" means no child is mapped, so the disable card is preselected
                // instead. save_Click writes this same "0" when no name matches.
                if (childUser.Equals("DISABLE WEB FILTERING")&&winUser.getChildId().Equals("0"))
                {
                    border.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFFFF");
                    border.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEBBE2");
                    String imagepath = AppDomain.CurrentDomain.BaseDirectory + "Images\\oval.png";
                    ImageBrush ovalBrush = new ImageBrush();
                    ovalBrush.ImageSource = new BitmapImage(new Uri(imagepath));
                    radioImage.Fill = ovalBrush;
                }
                
                radioImage.Margin = new Thickness(40, 46, 0, 0);
                radioImageList.Add(radioImage);
                wrapPanelChild.Children.Add(radioImage);
                wrapPanelChild.Orientation = Orientation.Horizontal;

                Ellipse tickEllipse = new Ellipse();
                tickEllipse.Height = 10.2;
                tickEllipse.Width = 13.2;
                String tickImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\smalltick.png";
                ImageBrush tickBrush = new ImageBrush();
                tickBrush.ImageSource = new BitmapImage(new Uri(tickImagePath));
                tickEllipse.Fill = tickBrush;
                tickEllipse.HorizontalAlignment = HorizontalAlignment.Left;
                tickEllipse.VerticalAlignment = VerticalAlignment.Top;
                tickEllipse.Margin = new Thickness(50, -20, 0, 0);
                tickEllipseList.Add(tickEllipse);
                // The tick follows the same two preselection rules as the radio image above.
                if (childUser.Equals(winUser.getChildUser()))
                {
                    tickEllipse.Visibility = Visibility.Visible;
                }
                else
                {
                    tickEllipse.Visibility = Visibility.Hidden;
                }
                if (childUser.Equals("DISABLE WEB FILTERING") && winUser.getChildId().Equals("0"))
                {
                    tickEllipse.Visibility = Visibility.Visible;
                }
                wrapPanelChild.Children.Add(tickEllipse);

                wrapPanelChild.Orientation = Orientation.Horizontal;
                Ellipse profileImage = new Ellipse();
                profileImage.Width = 80;
                profileImage.Height = 80;
                profileImage.Margin = new Thickness(40, 20, 0, 0);
                ImageBrush imagebrush = new ImageBrush();
                // A relative file name, so the log is appended in the process's current working
                // directory.
                File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ChangeWebFilterNew thumbnail " + selectedThumbnail.ToString() + Environment.NewLine);
                // Any string containing "http", which includes "https", is loaded as a picture
                // URL.
                if (selectedThumbnail.Contains("https") || selectedThumbnail.Contains("http"))
                {
                    File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ChangeWebFilterNew thumbnail web url " + selectedThumbnail.ToString() + Environment.NewLine);
                    try
                    {
                        // If building the URI or bitmap throws here, the catch falls back to the
                        // default profile image.
                        imagebrush.ImageSource = new BitmapImage(new Uri(selectedThumbnail));
                        File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ChangeWebFilterNew thumbnail source set " + selectedThumbnail.ToString() + Environment.NewLine);
                        profileImage.Fill = imagebrush;
                        File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ChangeWebFilterNew thumbnail source fill " + selectedThumbnail.ToString() + Environment.NewLine);
                    }
                    catch (Exception)
                    {
                        File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ChangeWebFilterNew thumbnail source fill exception " + Environment.NewLine);
                        String defaultImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\defaultprofileimage.png";
                        imagebrush.ImageSource = new BitmapImage(new Uri(defaultImagePath));
                        profileImage.Fill = imagebrush;
                    }
                }
                else
                {
                    if (childUser.Contains("DISABLE WEB FILTERING"))
                    {
                        String defaultImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\defaultprofileimage.png";
                        imagebrush.ImageSource = new BitmapImage(new Uri(defaultImagePath));
                        profileImage.Fill = imagebrush;
                    }
                    else
                    {
                        // Reads the card colour from text such as "bg_color(12,5,200)". after
                        // "bg_color" gives "(12,5,200)", after "(" gives "12,5,200)", and before
                        // ")" gives "12,5,200". The commas then split this into red 12, green 5
                        // and blue 200.
                        if (selectedThumbnail.Contains("bg_color"))
                        {
                            var value = after(selectedThumbnail, "bg_color");
                            value = after(value, "(");
                            value = before(value, ")");
                            String colorStringInHexFormat = "#FF";
                            int red = Convert.ToInt32(before(value, ","));
                            value = after(value, ",");
                            int green = Convert.ToInt32(before(value, ","));
                            value = after(value, ",");
                            int blue = Convert.ToInt32(value);
                            // ToString("X") gives 1 or 2 hex digits for 0–255, so single digits
                            // get a leading zero. 12 becomes "0C", 5 becomes "05" and 200 becomes
                            // "C8", which builds "#FF0C05C8".
                            String hexColor = red.ToString("X");
                            if (hexColor.Length == 1)
                                hexColor = "0" + hexColor;
                            colorStringInHexFormat += hexColor;
                            hexColor = green.ToString("X");
                            if (hexColor.Length == 1)
                                hexColor = "0" + hexColor;
                            colorStringInHexFormat += hexColor;
                            hexColor = blue.ToString("X");
                            if (hexColor.Length == 1)
                                hexColor = "0" + hexColor;
                            colorStringInHexFormat += hexColor;
                            profileImage.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom(colorStringInHexFormat);
                        }
                        else
                        {
                            String imagePathDefault = AppDomain.CurrentDomain.BaseDirectory + "Images\\defaultprofileimage.png";
                            imagebrush.ImageSource = new BitmapImage(new Uri(imagePathDefault));
                            profileImage.Fill = imagebrush;
                        }
                    }
                }
                
                wrapPanelChild.Children.Add(profileImage);
                wrapPanelChild.Orientation = Orientation.Horizontal;
                File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ChangeWebFilterNew thumbnail added" + Environment.NewLine);
                // Hidden and not yet in the panel. It is shown and added only in the text_color
                // branch below.
                Label childFirstLetter = new Label();
                childFirstLetter.Visibility = Visibility.Hidden;
                childFirstLetter.Width = 50;
                childFirstLetter.Height = 50;
                childFirstLetter.FontSize = 20;
                childFirstLetter.HorizontalContentAlignment = HorizontalAlignment.Center;
                childFirstLetter.FontFamily = new System.Windows.Media.FontFamily("SanFranciscoText");
                childFirstLetter.FontWeight = FontWeights.SemiBold;
                childFirstLetter.Margin = new Thickness(-50, 18, 0, 0);
                if (childUser.Contains("DISABLE WEB FILTERING"))
                    childFirstLetter.Content = "D";
                else
                    childFirstLetter.Content = childUser.ElementAt(0);
                File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ChangeWebFilterNew Child First Letter " + childFirstLetter.Content.ToString() + Environment.NewLine);
                // The initial is drawn only over non-URL thumbnails on child cards, that is, over
                // a bg_color fill or the default image.
                if (!selectedThumbnail.Contains("https") && !selectedThumbnail.Contains("http") && !childUser.Contains("DISABLE WEB FILTERING"))
                {
                    childFirstLetter.Visibility = Visibility.Visible;
                    if (selectedThumbnail.Contains("text_color"))
                    {
                        // The initial's colour is parsed exactly like bg_color above. For example,
                        // "text_color(255,255,255)" gives "#FFFFFFFF".
                        var value = after(selectedThumbnail, "text_color");
                        value = after(value, "(");
                        value = before(value, ")");
                        String colorStringInHexFormat = "#FF";
                        int red = Convert.ToInt32(before(value, ","));
                        value = after(value, ",");
                        int green = Convert.ToInt32(before(value, ","));
                        value = after(value, ",");
                        int blue = Convert.ToInt32(value);
                        String hexColor = red.ToString("X");
                        if (hexColor.Length == 1)
                            hexColor = "0" + hexColor;
                        colorStringInHexFormat += hexColor;
                        hexColor = green.ToString("X");
                        if (hexColor.Length == 1)
                            hexColor = "0" + hexColor;
                        colorStringInHexFormat += hexColor;
                        hexColor = blue.ToString("X");
                        if (hexColor.Length == 1)
                            hexColor = "0" + hexColor;
                        colorStringInHexFormat += hexColor;
                        childFirstLetter.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(colorStringInHexFormat);
                        
                        // The negative left margin pulls the initial back over the 80-pixel
                        // profile ellipse added just before it.
                        childFirstLetter.Margin = new Thickness(-80, 43, 0, 0);
                        wrapPanelChild.Children.Add(childFirstLetter);
                    }
                    else
                    {
                        // Without text_color no initial is added, and the profile ellipse is set
                        // back to the default image, which replaces any bg_color fill set above.
                        String defaultImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\defaultprofileimage.png";
                        imagebrush.ImageSource = new BitmapImage(new Uri(defaultImagePath));
                        profileImage.Fill = imagebrush;
                    }
                }
                File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ChangeWebFilterNew handled thumbnail" + Environment.NewLine);
                wrapPanelChild.Orientation = Orientation.Horizontal;

                Label childName = new Label();
                if (childUser.Contains("DISABLE WEB FILTERING"))
                    childName.Content = "DISABLE WEB FILTERING";
                else
                    childName.Content = childUser;
                childName.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
                childName.FontSize = 18;
                childName.Height = 34;
                childName.SetValue(Label.FontWeightProperty, FontWeights.Bold);
                childName.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF191919");
                childName.Margin = new Thickness(20, 10, 0, 0);
                ToolTip tip = new ToolTip();
                tip.FontSize = 14;
                tip.SetValue(System.Windows.Controls.ToolTip.FontWeightProperty, FontWeights.Normal);
                tip.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF191919");
                tip.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFAFAFA");
                uiTipThickness = new Thickness(1);
                tip.BorderThickness = uiTipThickness;
                tip.HasDropShadow = true;
                tip.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDBDBDB");
                tip.Content = childUser;
                tip.VerticalOffset = 0;
                tip.HorizontalOffset = 10;
                tip.HorizontalAlignment = HorizontalAlignment.Left;
                tip.HorizontalContentAlignment = HorizontalAlignment.Left;
                tip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                tip.VerticalAlignment = VerticalAlignment.Top;
                tip.VerticalContentAlignment = VerticalAlignment.Top;
                // Names of up to 23 characters always fit. Longer names go through a width
                // estimate before they are shortened.
                if (childUser.Length <= 23)
                {
                    tip.Visibility = Visibility.Hidden;
                }
                else
                {
                    double stringLengthCount = 0;
                    int subStringIndex = 0;
                    // Upper-case letters count 1 and every other character counts 0.8, and the
                    // loop stops as soon as the total passes 23. For example, an all-lowercase
                    // name of 30 characters passes at i = 28 (29 × 0.8 = 23.2), so it shows the
                    // first 26 characters plus "...". A lowercase name of 28 characters reaches
                    // only 22.4 and is shown in full.
                    for (int i = 0; i < childUser.Length; i++)
                    {
                        if (Char.IsUpper(childUser.ElementAt(i)))
                        {
                            stringLengthCount += 1;
                            if (stringLengthCount > 23)
                            {
                                // Cutting two characters before the overflowing one leaves room
                                // for the "..." suffix.
                                subStringIndex = i - 2;
                                break;
                            }
                        }
                        else
                        {
                            stringLengthCount += 0.8;
                            if (stringLengthCount > 23)
                            {
                                subStringIndex = i - 2;
                                break;
                            }
                        }
                    }
                    if (stringLengthCount > 23)
                    {
                        tip.Visibility = Visibility.Visible;
                        // Only the visible label is shortened. The tooltip keeps the full name,
                        // and the click handler reads selectedChildLabel, not this label.
                        childName.Content = childUser.Substring(0, subStringIndex) + "...";
                    }
                    else
                        tip.Visibility = Visibility.Hidden;
                }
                childName.ToolTip = tip;
                wrapPanelChild.Children.Add(childName);
                File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ChangeWebFilterNew added child name " + childName.Content.ToString() + Environment.NewLine);
                Label childAge = new Label();
                // Stays "Age Unknown" when no child name matches.
                String childUserAge = "Age Unknown";
                foreach (KeyValuePair<string, ChildInfo> item in childList)
                {
                    KeyValuePair<string, ChildInfo> entry = item;
                    if (entry.Value.getName().Equals(childUser))
                    {
                        childUserAge = entry.Value.getAge();
                        break;
                    }
                }
                // Only the exact string "1" gets the singular "year". Any other value gets "years"
                // added.
                if (childUserAge.Equals("1"))
                    childAge.Content = childUserAge + " year";
                else
                    childAge.Content = childUserAge + " years";
                // An empty age string replaces the text built above with "Age Unknown".
                if (childUserAge.Length == 0)
                    childAge.Content = "Age Unknown";
                // The disable card shows a hint in place of an age.
                if (childUser.Contains("DISABLE WEB FILTERING"))
                    childAge.Content = "Select this profile to disable web filter";
                childAge.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
                childAge.FontSize = 16;
                childAge.Height = 32;
                childAge.SetValue(Label.FontWeightProperty, FontWeights.Normal);
                childAge.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF333333");
                childAge.Margin = new Thickness(20, -3, 0, 0);
                wrapPanelChild.Orientation = Orientation.Vertical;
                wrapPanelChild.Children.Add(childAge);

                Label filterModeName = new Label();
                if (childUser.Contains("DISABLE WEB FILTERING"))
                {
                    filterModeName.Content = "Parental Control Setting: None";
                }
                else
                {
                    String childFilterLevel = "Custom";
                    foreach (KeyValuePair<string, ChildInfo> item in childList)
                    {
                        KeyValuePair<string, ChildInfo> entry = item;
                        if (entry.Value.getName().Equals(childUser))
                        {
                            childFilterLevel = entry.Value.getFilterLevel();
                            break;
                        }
                    }
                    // Only the caption goes here. The level itself is shown by filterModeValue,
                    // placed on the same line.
                    filterModeName.Content = "Parental Control Setting: ";
                }
                filterModeName.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
                filterModeName.FontSize = 16;
                filterModeName.Height = 32;
                filterModeName.SetValue(Label.FontWeightProperty, FontWeights.Regular);
                filterModeName.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF353535");
                filterModeName.Margin = new Thickness(20, -3, 0, 0);
                wrapPanelChild.Orientation = Orientation.Horizontal;
                wrapPanelChild.Children.Add(filterModeName);

                Label filterModeValue = new Label();
                if (childUser.Contains("DISABLE WEB FILTERING"))
                {
                    filterModeValue.Content = "";
                }
                else
                {
                    // Falls back to "Custom" when no child name matches.
                    String childFilterLevel = "Custom";
                    foreach (KeyValuePair<string, ChildInfo> item in childList)
                    {
                        KeyValuePair<string, ChildInfo> entry = item;
                        if (entry.Value.getName().Equals(childUser))
                        {
                            childFilterLevel = entry.Value.getFilterLevel();
                            break;
                        }
                    }
                    filterModeValue.Content = childFilterLevel;
                }
                filterModeValue.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
                filterModeValue.FontSize = 16;
                filterModeValue.Height = 32;
                filterModeValue.SetValue(Label.FontWeightProperty, FontWeights.SemiBold);
                filterModeValue.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF353535");
                // The 197 left and -33 top margins place the value just after the caption on the
                // caption's line.
                filterModeValue.Margin = new Thickness(197, -33, 0, 0);
                wrapPanelChild.Orientation = Orientation.Vertical;
                wrapPanelChild.Children.Add(filterModeValue);

                // Never shown. It only carries the full name into userClicked.
                Label selectedChildLabel = new Label();
                selectedChildLabel.Content = childUser;
                RadioButton radioButton = new RadioButton();
                radioButton.SetValue(RadioButton.FontWeightProperty, FontWeights.SemiBold);
                radioButton.Height = 121;
                radioButton.Width = 500;
                radioButton.HorizontalContentAlignment = HorizontalAlignment.Left;
                radioButton.VerticalContentAlignment = VerticalAlignment.Center;
                // The selection handler is attached to the radio ellipse. The lambda captures this
                // card's own controls for userClicked.
                radioImage.PreviewMouseLeftButtonDown += (sender, e) => userClicked(sender, e, radioImage, tickEllipse, border, selectedChildLabel);
                radioButton.FontSize = 15;
                radioButton.Cursor = Cursors.Hand;
                radioButton.Margin = new Thickness(50, 0, 0, 0);
                // Checked only when the name matches the account's current child user. The child
                // id "0" rule for the disable card does not apply here.
                if (childUser.Equals(winUser.getChildUser()))
                {
                    radioButton.IsChecked = true;
                }
                radioButtonList.Add(radioButton);
                border.Child = wrapPanelChild;
                // Each finished card is appended in childUserList order, so the disable card is on
                // top.
                ChildProfilePanel.Children.Add(border);
                ChildProfilePanel.Width = 471;
                childUserCounter++;
            }
        }

        /// <summary>
        /// Runs the user-map command off the UI thread. Its completion handler runs on the thread
        /// that started it, which is the UI thread here.
        /// </summary>
        private readonly BackgroundWorker worker = new BackgroundWorker();
        List<String> childUserList = new List<string>();
        /// <summary>
        /// This initializer runs before the constructor body, which replaces it with the childList
        /// passed in.
        /// </summary>
        Dictionary<string, ChildInfo> existingChildList = new Dictionary<string, ChildInfo>();
        /// <summary>
        /// Created and given its UserMap argument in save_Click before the worker starts. DoWork
        /// only executes it.
        /// </summary>
        private SetSysElranexUserMapCommand setSysElranexUserMapCommand = null;
        /// <summary>
        /// Set by DoWork and read by the completion handler. It is null until the first run
        /// finishes.
        /// </summary>
        private CommandResponse cResponse = null;
        List<Border> borderList = new List<Border>();
        List<RadioButton> radioButtonList = new List<RadioButton>();
        List<Ellipse> radioImageList = new List<Ellipse>();
        List<Ellipse> tickEllipseList = new List<Ellipse>();

        /// <summary>
        /// Runs on a worker thread and must not touch controls. It only records the time and stores
        /// the command's response for the completion handler.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            lastActivityTime = DateTime.Now;
            cResponse = setSysElranexUserMapCommand.execute();
        }

        /// <summary>
        /// Set after a failed save. The back handlers then pass the earlier copies of the lists,
        /// not the lists changed by save_Click.
        /// </summary>
        bool errorInSavingSettings = false;
        /// <summary>
        /// If execute threw in DoWork, BackgroundWorker hands the exception over in e.Error.
        /// cResponse keeps its earlier value (null on the first save), so the getStatus call throws
        /// and the catch below shows the error.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                lastActivityTime = DateTime.Now;
                // Any status other than COMMAND_SUCCESS counts as a failure. The page stays open
                // and shows the error message.
                if (cResponse.getStatus() != (int)ResponseStatus.COMMAND_SUCCESS)
                {
                    File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " set sys map failed " + Environment.NewLine);
                    savingSettings.Content = "Error in saving filter settings.!";
                    errorInSavingSettings = true;
                }
                else
                {
                    // On success the page moves on and carries the updated winUser and lists
                    // forward.
                    NavigationService.Navigate(new FilterSetupSuccess(winUserList, winUser, imagePath, childList, lastActivityTime));
                }
            }
            catch (Exception expF)
            {
                // Exceptions thrown by the response check or by navigation end here and are
                // treated like a failed status.
                File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " set sys map failed ex " + expF.Message + Environment.NewLine);
                savingSettings.Content = "Error in saving filter settings.!";
                errorInSavingSettings = true;
            }
        }
        /// <summary>
        /// Back arrow. After 15 idle minutes it goes to Login. Otherwise it returns to the user
        /// list, passing the earlier copies if the last save failed.
        /// </summary>
        private void back_left_button_click(object sender, MouseButtonEventArgs e)
        {
            // TotalMinutes is fractional, so 15 minutes and one second (15.02) already counts as
            // timed out.
            if ((DateTime.Now).Subtract(lastActivityTime).TotalMinutes > 15)
            {
                NavigationService.Navigate(new Login());
            }
            else
            {
                lastActivityTime = DateTime.Now;
                if (errorInSavingSettings)
                {
                    File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " error in saving settings " + Environment.NewLine);
                    NavigationService.Navigate(new SelectUserNew(existingWinUserSettingsList, existingChildList, lastActivityTime));
                }
                else
                {
                    File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " no error in saving " + Environment.NewLine);
                    NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
                }
            }
        }

        /// <summary>
        /// Behaves like back_left_button_click but writes no log entries.
        /// </summary>
        private void back_right_button_click(object sender, MouseButtonEventArgs e)
        {
            if ((DateTime.Now).Subtract(lastActivityTime).TotalMinutes > 15)
            {
                NavigationService.Navigate(new Login());
            }
            else
            {
                lastActivityTime = DateTime.Now;
                if (errorInSavingSettings)
                    NavigationService.Navigate(new SelectUserNew(existingWinUserSettingsList, existingChildList, lastActivityTime));
                else
                    NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
            }
        }
        /// <summary>
        /// Saves the chosen filter. When the edited account is the Windows user running the program
        /// and the choice is a child (not the disable choice), it opens a confirmation page
        /// instead. In every other case it writes the mapping through the worker.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            if ((DateTime.Now).Subtract(lastActivityTime).TotalMinutes > 15)
            {
                NavigationService.Navigate(new Login());
            }
            else
            {
                lastActivityTime = DateTime.Now;
                File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " set sys save clicked " + Environment.NewLine);
                // The edited account's SID is compared with the SID of the current Windows
                // identity. selectedChild is handed to the confirmation page, which saves nothing
                // here.
                if (winUser.getUserSid() == System.Security.Principal.WindowsIdentity.GetCurrent().User.Value && selectedChild != "DISABLE WEB FILTERING")
                {
                    File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Showing confirm save page " + Environment.NewLine);
                    NavigationService.Navigate(new WeldaRel.ConfirmChangeWebFilter(winUserList, winUser, imagePath, childList, lastActivityTime, selectedChild));
                }
                else
                {
                    winUser.setChildUser(selectedChild);
                    // Child id "0" is the value written for the disable choice, or for any name
                    // that matches no child.
                    winUser.setChildId("0");
                    // The first child whose name equals the selection supplies its dictionary key
                    // as the child id.
                    foreach (KeyValuePair<string, ChildInfo> childEntry in childList)
                    {
                        if(winUser.getChildUser().Equals(childEntry.Value.getName()))
                        {
                            winUser.setChildId(childEntry.Key.ToString());
                            break;
                        }
                    }
                    savingSettings.Content = "Saving filter settings...please...wait";
                    savingSettings.Visibility = Visibility.Visible;
                    setSysElranexUserMapCommand = new SetSysElranexUserMapCommand();
                    // The mapping has the form "<sid>,<childId>;". For example, selecting the
                    // child with key "7" sends "<sid>,7;", and the disable choice sends
                    // "<sid>,0;".
                    String sysUserChildMapping = winUser.getUserSid() + "," + winUser.getChildId() + ";";
                    setSysElranexUserMapCommand.setArgument("UserMap", sysUserChildMapping);
                    // A second click while a save is running only logs a message, so at most one
                    // command is executing at a time.
                    if (!worker.IsBusy)
                    {
                        File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " save worker not busy " + Environment.NewLine);
                        worker.RunWorkerAsync();
                    }
                    else
                        File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " save worker busy " + Environment.NewLine);
                }
                
            }
        }

        /// <summary>
        /// Returns to the user list with the current lists. Unlike the back handlers, it applies no
        /// 15-minute timeout and does not check errorInSavingSettings.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            File.AppendAllText("WeldaRelLog.txt", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " set sys cancel clicked " + Environment.NewLine);
            NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
        }
    }
}
