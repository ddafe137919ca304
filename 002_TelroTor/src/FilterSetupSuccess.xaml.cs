/*
 * Shows the confirmation page after a filtering profile is set for a Windows user. The constructor
 * fills the labels with the user's name, type and chosen child profile. It draws that profile's
 * badge either from a web thumbnail or as a coloured circle holding the profile's first letter,
 * then sizes and centres the badge rectangle to fit the name. A child profile containing DISABLE
 * WEB FILTERING turns the page into a disabled message and hides the badge. The before and after
 * helpers pull colour values out of the thumbnail string. On Done, the user list and child
 * dictionary go to SelectUserNew together with the last activity time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Win32;


namespace TelroTor
{
    /// <summary>
    /// Interaction logic for FilterSetupSuccess.xaml
    /// </summary>
    public partial class FilterSetupSuccess : Page
    {
        public int currentChildUserIndex;
        WinUser winUser;
        string imagePath;

        List<WinUser> winUserList;
        /// <summary>
        /// One new WinUser per entry of the list passed in, built with the WinUser(item)
        /// constructor, so these are distinct objects from the caller's entries.
        /// </summary>
        List<WinUser> existingWinUserSettingsList;

        DateTime lastActivityTime;

        /// <summary>
        /// Returns the text before the first occurrence of pos. It returns an empty string when pos
        /// is missing.
        /// </summary>
        public string before(string input, string pos)
        {
            // IndexOf(string) compares using the current culture; for example, before("12,34",
            // ",") gives "12".
            int index = input.IndexOf(pos);
            if (index == -1)
                return "";
            else
                return input.Substring(0, index);
        }

        /// <summary>
        /// Returns the text after the first occurrence of pos. As with before, it returns an empty
        /// string when pos is missing.
        /// </summary>
        public string after(string input, string pos)
        {
            // For example, after("bg_color(1,2,3)", "(") gives "1,2,3)"; the constructor chains
            // this with before to take off one value at a time.
            int index = input.IndexOf(pos);
            if (index == -1)
                return "";
            else
                return input.Substring(index + pos.Length);
        }

        List<string> childUserList = new List<string>();
        /// <summary>
        /// Looked up by each ChildInfo's name, not by its key.
        /// </summary>
        Dictionary<string, ChildInfo> childList = new Dictionary<string, ChildInfo>();
        /// <summary>
        /// The constructor assigns the same dictionary as childList, so both fields refer to one
        /// object.
        /// </summary>
        Dictionary<string, ChildInfo> existingChildList = new Dictionary<string, ChildInfo>();
        /// <summary>
        /// True only when the thumbnail is a web address; it decides whether the image or the
        /// letter circle is positioned by the sizing code.
        /// </summary>
        bool customImage = false;

        public FilterSetupSuccess(List<WinUser> wUserList, WinUser winUser, string imagePath, Dictionary<string, ChildInfo> childList, DateTime lastActivity)
        {
            InitializeComponent();
            // Capacity is set to the source count because exactly one copy is added per entry.
            existingWinUserSettingsList = new List<WinUser>(wUserList.Count);
            wUserList.ForEach(delegate(WinUser item)
            {
                existingWinUserSettingsList.Add(new WinUser(item));
            });
            existingChildList = childList;
            this.winUser = winUser;
            this.imagePath = imagePath;
            this.childList = childList;
            // A new list holding the same WinUser objects, so adding or removing items in either
            // list does not affect the other.
            this.winUserList = new List<WinUser>(wUserList);
            this.lastActivityTime = lastActivity;

            string imageAdd = "";
            // The first ChildInfo whose name equals the chosen profile wins; if none matches,
            // imageAdd stays empty and the letter-circle path runs.
            foreach (KeyValuePair<string, ChildInfo> entry in childList)
            {
                if (entry.Value.getName().Equals(winUser.getChildUser().ToString()))
                {
                    imageAdd = entry.Value.getThumbnail();
                    break;
                }
            }

            // Both images are loaded from the Images folder under the application base directory,
            // using absolute file URIs.
            string tickImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\tick.png";
            tickimage.Source = new BitmapImage(new Uri(tickImagePath));
            string profileImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\profile-image.png";

            ImageBrush profileBrush = new ImageBrush();
            profileBrush.ImageSource = new BitmapImage(new Uri(profileImagePath));
            profileEllipse.Fill = profileBrush;

            ImageBrush thumbnailBrush = new ImageBrush();
            // Any value containing "http" is treated as an image address and handed to Uri.
            if (imageAdd.Contains("https") || imageAdd.Contains("http"))
            {
                thumbnailBrush.ImageSource = new BitmapImage(new Uri(imageAdd));
                userImageSmall.Fill = thumbnailBrush;
                // Clips the badge to a circle of radius 13 centred at (13,13).
                EllipseGeometry eg = new EllipseGeometry(new Point(13, 13), 13, 13);
                userImageSmall.Clip = eg;
                // This margin is overwritten by the sizing code whenever the profile name is not
                // empty.
                userImageSmall.Margin = new System.Windows.Thickness(289, 309, 0, 0);
                customImage = true;
            }
            else
            {
                // Parses a value such as "bg_color(255,128,0)" down to "255,128,0", and from there
                // to "#FFFF8000", with "#FF" giving full opacity.
                if (imageAdd.Contains("bg_color"))
                {
                    string rgb = after(imageAdd, "bg_color");
                    rgb = after(rgb, "(");
                    rgb = before(rgb, ")");
                    string hexColor = "#FF";
                    // Convert.ToInt32 throws FormatException if a piece is not numeric, including
                    // the empty string before returns when a comma is missing.
                    int red = Convert.ToInt32(before(rgb, ","));
                    rgb = after(rgb, ",");
                    int green = Convert.ToInt32(before(rgb, ","));
                    rgb = after(rgb, ",");
                    int blue = Convert.ToInt32(rgb);
                    // "X" gives uppercase hex with no padding, so single-digit results get a
                    // leading zero; 5 becomes "05".
                    string channelHex = red.ToString("X");
                    if (channelHex.Length == 1)
                        channelHex = "0" + channelHex;
                    hexColor += channelHex;
                    channelHex = green.ToString("X");
                    if (channelHex.Length == 1)
                        channelHex = "0" + channelHex;
                    hexColor += channelHex;
                    channelHex = blue.ToString("X");
                    if (channelHex.Length == 1)
                        channelHex = "0" + channelHex;
                    hexColor += channelHex;

                    userImageSmall.Fill = new BrushConverter().ConvertFrom(hexColor) as SolidColorBrush;
                    childFirstLetter.Background = new BrushConverter().ConvertFrom(hexColor) as SolidColorBrush;
                    EllipseGeometry eg = new EllipseGeometry(new Point(13, 13), 13, 13);
                    childFirstLetter.Clip = eg;
                    // With a background colour, the letter circle carries the colour and the image
                    // ellipse is hidden.
                    userImageSmall.Visibility = Visibility.Hidden;
                }

                string fChar = winUser.getChildUser().ToString();
                // The letter is hidden by default and shown only by the check below.
                childFirstLetter.Visibility = Visibility.Hidden;
                childFirstLetter.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                childFirstLetter.FontWeight = FontWeights.SemiBold;
                if (fChar.Contains("DISABLE WEB FILTERING"))
                    childFirstLetter.Content = "D";
                else
                    childFirstLetter.Content = fChar.ElementAt(0);
                // The letter circle appears only when there is no web thumbnail and filtering is
                // not disabled.
                if (!imageAdd.Contains("https") && !imageAdd.Contains("http") && !fChar.Contains("DISABLE WEB FILTERING"))
                {
                    childFirstLetter.Visibility = Visibility.Visible;
                    // Parses "text_color(r,g,b)" the same way as bg_color and applies the result
                    // to the letter's foreground.
                    if (imageAdd.Contains("text_color"))
                    {
                        string rgb = after(imageAdd, "text_color");
                        rgb = after(rgb, "(");
                        rgb = before(rgb, ")");
                        string hexColor = "#FF";
                        int red = Convert.ToInt32(before(rgb, ","));
                        rgb = after(rgb, ",");
                        int green = Convert.ToInt32(before(rgb, ","));
                        rgb = after(rgb, ",");
                        int blue = Convert.ToInt32(rgb);
                        string channelHex = red.ToString("X");
                        if (channelHex.Length == 1)
                            channelHex = "0" + channelHex;
                        hexColor += channelHex;
                        channelHex = green.ToString("X");
                        if (channelHex.Length == 1)
                            channelHex = "0" + channelHex;
                        hexColor += channelHex;
                        channelHex = blue.ToString("X");
                        if (channelHex.Length == 1)
                            channelHex = "0" + channelHex;
                        hexColor += channelHex;

                        childFirstLetter.Foreground = new BrushConverter().ConvertFrom(hexColor) as SolidColorBrush;
                    }

                }
            }

            // Appends the user name to the label's existing text.
            forUserLabel.Content = forUserLabel.Content + winUser.getUserName().ToString();
            userNameLabel.Content = winUser.getUserName().ToString();
            userTypeLabel.Content = winUser.getUserType().ToString();
            childProfileLabel.Content = winUser.getChildUser().ToString();
            childProfileLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            // Clearing the content here makes childProfileString empty, so the sizing block below
            // is skipped for disabled filtering.
            if (childProfileLabel.Content.ToString().Contains("DISABLE WEB FILTERING"))
            {
                forUserLabel.Content = "disabled for " + winUser.getUserName().ToString();
                childProfileLabel.Visibility = Visibility.Hidden;
                userImageSmall.Visibility = Visibility.Hidden;
                userRectangle.Visibility = Visibility.Hidden;
                childProfileLabel.Content = "";

            }
            string childProfileString = childProfileLabel.Content.ToString(); ;

            ToolTip toolTip = new ToolTip();
            toolTip.FontSize = 12;
            toolTip.SetValue(Control.FontWeightProperty, FontWeights.Normal);
            toolTip.Foreground = new BrushConverter().ConvertFrom("#FF222222") as SolidColorBrush;
            toolTip.Background = new BrushConverter().ConvertFrom("#FFFAFAFA") as SolidColorBrush;
            toolTip.BorderThickness = new Thickness(1);
            toolTip.HasDropShadow = true;
            toolTip.BorderBrush = new BrushConverter().ConvertFrom("#FFDBDBDB") as SolidColorBrush;
            // The tooltip always carries the full, untruncated profile name.
            toolTip.Content = childProfileLabel.Content.ToString();
            toolTip.VerticalOffset = 0;
            toolTip.HorizontalOffset = 10;
            toolTip.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            toolTip.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            toolTip.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            toolTip.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
            // Names longer than 26 characters are cut to 23 characters plus "...", which is 26
            // characters in total.
            if (childProfileString.Length <= 26)
            {
                toolTip.Visibility = Visibility.Hidden;
            }
            else
            {
                toolTip.Visibility = Visibility.Visible;
                childProfileLabel.Content = childProfileString.Substring(0, 23) + "...";
            }
            childProfileLabel.ToolTip = toolTip;
            if (childProfileString.Length != 0)
            {
                // Names of one or two characters use a fixed 70-wide rectangle and fixed
                // positions.
                if (childProfileString.Length <= 2)
                {
                    userRectangle.Width = 70;
                    userRectangle.Margin = new Thickness(315, 304, 0, 0);
                    if (customImage)
                    {
                        userImageSmall.Margin = new System.Windows.Thickness(317, 306, 0, 0);
                    }
                    else
                    {
                        userImageSmall.Visibility = Visibility.Hidden;
                        childFirstLetter.Margin = new System.Windows.Thickness(317, 306, 0, 0);
                    }
                    childProfileLabel.Width = 40;
                    childProfileLabel.Margin = new Thickness(343, 303, 0, 0);
                }
                else
                {
                    int boundageLength = 70;
                    int perCharLengthToAdd = 20;
                    int boundageMargin = 315;
                    int textBoundageMargin = 40;
                    // Width grows by 20 for every two characters, less 20; a 10-character name
                    // gives 70 + (5*20 - 20) = 150.
                    boundageLength = boundageLength + (((childProfileString.Length / 2) * perCharLengthToAdd) - perCharLengthToAdd);
                    int lowerCaseLetterCount = 0;
                    for (int i = 0; i < childProfileString.Length; i++)
                    {
                        if (Char.IsLower(childProfileString[i]))
                            lowerCaseLetterCount++;
                    }
                    // Each lowercase letter trims 2 from the width; "Teen" gives 70 + (2*20 - 20)
                    // = 90, minus 3*2, so 84.
                    if (lowerCaseLetterCount >= 1)
                        boundageLength -= (lowerCaseLetterCount * 2);
                    // Above 300 the width is capped, and the text is cut by estimating 9 per
                    // lowercase letter and 11 per other character. For a 30-letter uppercase name,
                    // the width is 70 + (15*20 - 20) = 350. The estimate reaches 308 at i = 27, so
                    // the cut lands at index 25. That replaces the earlier 23-character cut.
                    if (boundageLength > 300)
                    {
                        boundageLength = 300;
                        toolTip.Visibility = Visibility.Visible;
                        int count = 0;
                        int indexOfLastLetter = 0;
                        for (int i = 0; i < childProfileString.Length; i++)
                        {
                            if (Char.IsLower(childProfileString[i]))
                            {
                                count += 9;
                                if (count >= 300)
                                {
                                    // Cutting two characters before the point that crosses 300
                                    // leaves room for the "...".
                                    indexOfLastLetter = i - 2;
                                    break;
                                }
                            }
                            else
                            {
                                count += 11;
                                if (count >= 300)
                                {
                                    indexOfLastLetter = i - 2;
                                    break;
                                }
                            }
                        }
                        // If the estimate never reaches 300, or reaches it within the first two
                        // characters, the label keeps its text, and the tooltip stays only for a
                        // name already cut to 26 characters.
                        if (indexOfLastLetter > 0)
                            childProfileLabel.Content = childProfileString.Substring(0, indexOfLastLetter) + "...";
                        else if (childProfileString.Length <= 26)
                            toolTip.Visibility = Visibility.Hidden;
                    }
                    else if (childProfileString.Length <= 26)
                        toolTip.Visibility = Visibility.Hidden;
                    userRectangle.Width = boundageLength;
                    // Centres the rectangle in a 700-wide span; a width of 84 gives (700 - 84) / 2
                    // = 308, using integer division.
                    boundageMargin = (700 - boundageLength) / 2;
                    userRectangle.Margin = new Thickness(boundageMargin, 304, 0, 0);
                    if (customImage)
                    {
                        userImageSmall.Margin = new System.Windows.Thickness(boundageMargin + 2, 306, 0, 0);
                    }
                    else
                    {
                        userImageSmall.Visibility = Visibility.Hidden;
                        // The image or letter sits 2 to the right of the rectangle's left edge.
                        childFirstLetter.Margin = new System.Windows.Thickness(boundageMargin + 2, 306, 0, 0);
                    }
                    // The label starts 28 in from the rectangle, past the badge, and is 28
                    // narrower than the rectangle; a width of 84 gives a label 56 wide at 336.
                    textBoundageMargin = boundageLength - 28;
                    childProfileLabel.Width = textBoundageMargin;
                    childProfileLabel.Margin = new Thickness(boundageMargin + 28, 303, 0, 0);
                }
            }
        }

        private void doneClick(object sender, RoutedEventArgs e)
        {
            // Passes on the copied user list and the same child dictionary and activity time that
            // this page received.
            NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
        }
    }
}
