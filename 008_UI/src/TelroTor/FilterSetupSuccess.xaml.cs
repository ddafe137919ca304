/*
 * Shows the confirmation page after a Windows user has been linked to a child profile (or had web
 * filtering disabled), then returns to user selection. The constructor finds the child's thumbnail
 * string in the profile dictionary, draws either a remote picture or a coloured circle with the
 * name's first letter, fills the labels and builds a tooltip. It then sizes a rounded strip around
 * the child name from its length and centres it on the 700-wide page. The customImage flag set
 * during drawing decides later whether the picture or the letter circle is moved with that strip.
 * The Done handler hands the user list, profile dictionary and activity time on to the next page.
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
using System.ServiceProcess;

namespace TelroTor
{
    public partial class FilterSetupSuccess : Page
    {
        public int currentChildUserIndex;
        private WinUser winUser;
        private String imagePath;
        /// <summary>
        /// Built from wUserList as a new list holding the same WinUser objects, and passed on by
        /// doneClick.
        /// </summary>
        List < WinUser > winUserList;
        List<String> childUserList = new List<String>();
        Dictionary<String, ChildInfo> childList = new Dictionary<String, ChildInfo>();

        /// <summary>
        /// Filled with one new WinUser per entry, each constructed from the matching entry of the
        /// caller's list.
        /// </summary>
        List<WinUser> existingWinUserSettingsList;
        /// <summary>
        /// The constructor replaces this initial dictionary with the caller's own dictionary.
        /// </summary>
        Dictionary<String, ChildInfo> existingChildList = new Dictionary<String, ChildInfo>();

        DateTime lastActivityTime;

        /// <summary>
        /// Returns the text before the first pos. Returns "" when pos is missing, so
        /// before("12,34", ",") is "12".
        /// </summary>
        public string before(string input, string pos)
        {
            // An empty pos is found at index 0, so before then returns "" and after returns the
            // whole input.
            int position = input.IndexOf(pos);
            if (position == -1)
            {
                return "";
            }
            return input.Substring(0, position);
        }
        /// <summary>
        /// Returns the text after the first pos. Returns "" when pos is missing, so
        /// after("(1,2,3)", "(") is "1,2,3)".
        /// </summary>
        public string after(string input, string pos)
        {
            int position = input.IndexOf(pos);
            if (position == -1)
            {
                return "";
            }
            return input.Substring(position + pos.Length);
        }

        public FilterSetupSuccess(List<WinUser> wUserList, WinUser winUser, String imagePath,
            Dictionary<string, ChildInfo> childList, DateTime lastActivity)
        {
            InitializeComponent();

            // Capacity is preset to the source count because exactly one WinUser is added per
            // source entry.
            existingWinUserSettingsList = new List<WinUser>(wUserList.Count);
            wUserList.ForEach(item =>
           {
               existingWinUserSettingsList.Add(new WinUser(item));
           });
            // This field and childList both refer to the caller's dictionary, so changes through
            // either are seen by the caller.
            existingChildList = childList;

            this.winUser = winUser;
            this.imagePath = imagePath;
            this.childList = childList;
            winUserList = new List<WinUser>(wUserList);

            lastActivityTime = lastActivity;

            String childImagePath = "";
            // The first profile whose name equals the user's child profile text wins. With no
            // match, childImagePath stays "" and the letter circle is drawn with default colours.
            foreach (KeyValuePair<String, ChildInfo> entry in childList)
            {
                if (entry.Value.getName().Equals(winUser.getChildUser().ToString()))
                {
                    childImagePath = entry.Value.getThumbnail();
                    break;
                }
            }

            // BaseDirectory is absolute, so the Uri built from it is absolute, as new Uri(string)
            // requires.
            String tickImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\tick.png";
            tickimage.Source = new BitmapImage(new Uri(tickImagePath));

            String profileImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\profile-image.png";
            ImageBrush ibProfile = new System.Windows.Media.ImageBrush();
            ibProfile.ImageSource = new BitmapImage(new Uri(profileImagePath));
            profileEllipse.Fill = ibProfile;

            ImageBrush iSmall = new System.Windows.Media.ImageBrush();

            // Any thumbnail containing "http" is treated as a remote image URL and loaded
            // directly.
            if (childImagePath.Contains("https") || childImagePath.Contains("http"))
            {
                iSmall.ImageSource = new BitmapImage(new Uri(childImagePath));
                userImageSmall.Fill = iSmall;
                // A centre of (13,13) and radius 13 crop the picture to a 26-pixel circle.
                EllipseGeometry ellipseSmall = new EllipseGeometry(new Point(13, 13), 13, 13);
                userImageSmall.Clip = ellipseSmall;
                userImageSmall.Margin = new System.Windows.Thickness(289, 309, 0, 0);
                // Tells the layout code below to move userImageSmall rather than the letter
                // circle.
                customImage = true;
            }
            else
            {
                if (childImagePath.Contains("bg_color"))
                {
                    // Example: a thumbnail holding "bg_color(12,200,5)" becomes "(12,200,5)…",
                    // then "12,200,5)…", then "12,200,5". Convert.ToInt32 throws if a part is not
                    // a number.
                    String rgbText = after(childImagePath, "bg_color");
                    rgbText = after(rgbText, "(");
                    rgbText = before(rgbText, ")");
                    String hexColor = "#FF";
                    Int32 red = Convert.ToInt32(before(rgbText, ","));
                    rgbText = after(rgbText, ",");
                    Int32 green = Convert.ToInt32(before(rgbText, ","));
                    rgbText = after(rgbText, ",");
                    Int32 blue = Convert.ToInt32(rgbText);
                    String channelHex = red.ToString("X");
                    // Pads single hex digits so each channel keeps two characters: 12 gives "C",
                    // padded to "0C", and 12,200,5 becomes "#FF0CC805".
                    if (channelHex.Length == 1) channelHex = "0" + channelHex;
                    hexColor += channelHex;
                    channelHex = green.ToString("X");
                    if (channelHex.Length == 1) channelHex = "0" + channelHex;
                    hexColor += channelHex;
                    channelHex = blue.ToString("X");
                    if (channelHex.Length == 1) channelHex = "0" + channelHex;
                    hexColor += channelHex;
                    // The letter label takes the same colour and is clipped to a circle, so
                    // userImageSmall is hidden and the label stands in for the picture.
                    userImageSmall.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom(hexColor);
                    childFirstLetter.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(hexColor);
                    EllipseGeometry ellipseSmall = new EllipseGeometry(new Point(13, 13), 13, 13);
                    childFirstLetter.Clip = ellipseSmall;
                    userImageSmall.Visibility = System.Windows.Visibility.Hidden;
                }

                String name = winUser.getChildUser().ToString();
                // The letter stays hidden unless the check below shows it.
                childFirstLetter.Visibility = System.Windows.Visibility.Hidden;
                childFirstLetter.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                childFirstLetter.FontWeight = FontWeights.SemiBold;
                // The disable-filtering choice shows "D". Otherwise the first character is used,
                // and an empty name makes ElementAt throw.
                if (name.Contains("DISABLE WEB FILTERING"))
                    childFirstLetter.Content = "D";
                else childFirstLetter.Content = name.ElementAt(0);

                // Inside this branch the thumbnail has no "http", so the letter shows for every
                // profile except the disable-filtering one.
                if (!childImagePath.Contains("https") && !childImagePath.Contains("http") && !name.Contains("DISABLE WEB FILTERING"))
                {
                    childFirstLetter.Visibility = System.Windows.Visibility.Visible;
                    // A text_color part is parsed the same way as bg_color and becomes the
                    // letter's foreground.
                    if (childImagePath.Contains("text_color"))
                    {
                        String rgbText = after(childImagePath, "text_color");
                        rgbText = after(rgbText, "(");
                        rgbText = before(rgbText, ")");
                        String hexColor = "#FF";
                        Int32 red = Convert.ToInt32(before(rgbText, ","));
                        rgbText = after(rgbText, ",");
                        Int32 green = Convert.ToInt32(before(rgbText, ","));
                        rgbText = after(rgbText, ",");
                        Int32 blue = Convert.ToInt32(rgbText);
                        String channelHex = red.ToString("X");
                        if (channelHex.Length == 1) channelHex = "0" + channelHex;
                        hexColor += channelHex;
                        channelHex = green.ToString("X");
                        if (channelHex.Length == 1) channelHex = "0" + channelHex;
                        hexColor += channelHex;
                        channelHex = blue.ToString("X");
                        if (channelHex.Length == 1) channelHex = "0" + channelHex;
                        hexColor += channelHex;
                        childFirstLetter.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(hexColor);
                    }
                }
            }

            // Content starts with the label's own text, and += appends the user name to it.
            forUserLabel.Content += winUser.getUserName().ToString();
            userNameLabel.Content = winUser.getUserName().ToString();
            userTypeLabel.Content = winUser.getUserType().ToString();
            childProfileLabel.Content = winUser.getChildUser().ToString();
            childProfileLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;

            // With filtering disabled, the child badge is hidden and the label is emptied, so lab
            // is "" and the sizing block below is skipped.
            if (childProfileLabel.Content.ToString().Contains("DISABLE WEB FILTERING"))
            {
                forUserLabel.Content = "disabled for " + winUser.getUserName().ToString();
                childProfileLabel.Visibility = System.Windows.Visibility.Hidden;
                userImageSmall.Visibility = System.Windows.Visibility.Hidden;
                userRectangle.Visibility = System.Windows.Visibility.Hidden;
                childProfileLabel.Content = "";
            }

            // Keeps the full name for the tooltip and the width rules, before any shortening.
            String lab = childProfileLabel.Content.ToString();
            ToolTip tt = new ToolTip();
            tt.FontSize = 12;
            tt.SetValue(Control.FontWeightProperty, FontWeights.Normal);
            tt.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF222222");
            tt.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFAFAFA");
            tt.BorderThickness = new Thickness(1);
            tt.HasDropShadow = true;
            tt.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDBDBDB");
            tt.Content = childProfileLabel.Content.ToString();
            tt.VerticalOffset = 0;
            tt.HorizontalOffset = 10;
            tt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            tt.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            tt.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            tt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            tt.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;

            // Names of up to 26 characters fit as they are. Longer ones are cut to 23 characters
            // plus "..." and get a tooltip holding the full name.
            if (lab.Length <= 26)
                tt.Visibility = System.Windows.Visibility.Hidden;
            else
            {
                tt.Visibility = System.Windows.Visibility.Visible;
                childProfileLabel.Content = lab.Substring(0, 23) + "...";
            }
            childProfileLabel.ToolTip = tt;

            if (lab.Length != 0)
            {
                // One- or two-character names use a fixed 70-pixel strip at x=315, with the
                // picture or letter 2 pixels inside it.
                if (lab.Length <= 2)
                {
                    //display for 2 characters
                    userRectangle.Width = 70;
                    userRectangle.Margin = new System.Windows.Thickness(315, 304, 0, 0);
                    if (customImage)
                    {
                        userImageSmall.Margin = new System.Windows.Thickness(317, 306, 0, 0);
                    }
                    else
                    {
                        userImageSmall.Visibility = System.Windows.Visibility.Hidden;
                        childFirstLetter.Margin = new System.Windows.Thickness(317, 306, 0, 0);
                    }
                    childProfileLabel.Width = 40;
                    childProfileLabel.Margin = new System.Windows.Thickness(343, 303, 0, 0);
                }
                else
                {
                    int widthRect = 70;
                    int marginRect = 315;
                    int widthChild = 40;

                    //count number of letters in child profile
                    //and increase width accordingly
                    widthRect += ((lab.Length / 2) * 20) - 20;

                    //count number of small letters as width
                    //will decrease a bit
                    int smallLetters = 0;
                    for (int i = 0; i < lab.Length; i++)
                    {
                        if (Char.IsLower(lab[i]))
                            smallLetters++;
                    }
                    // Lowercase letters are narrower, so each removes 2 pixels: "Emily" has 4,
                    // giving 90 - 8 = 82.
                    if (smallLetters >= 1) widthRect -= (smallLetters * 2);

                    // Past 300 pixels the strip is capped and the name is trimmed to the measured
                    // width below. This can replace the 23-character cut made earlier.
                    if (widthRect > 300)
                    {
                        widthRect = 300;
                        //tooltip visible
                        tt.Visibility = System.Windows.Visibility.Visible;
                        //trim the username to fit the space
                        int width = 0;
                        int numChars = 0;
                        // The estimate is 9 pixels per lowercase and 11 per other character.
                        // Thirty capitals reach 308 at index 27, so 25 characters are kept before
                        // "...".
                        for (int i = 0; i < lab.Length; i++)
                        {
                            if (Char.IsLower(lab[i]))
                                width += 9;
                            else width += 11;

                            if (width >= 300)
                            {
                                numChars = i - 2;
                                break;
                            }
                        }

                        // If the running width never reaches 300, numChars stays 0, Content is
                        // left as already set, and the tooltip is hidden.
                        if (numChars > 0)
                            childProfileLabel.Content = lab.Substring(0, numChars) + "...";
                        else
                            tt.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                        tt.Visibility = System.Windows.Visibility.Hidden;

                    userRectangle.Width = widthRect;

                    //700 is the slide width
                    marginRect = (700 - widthRect) / 2;
                    userRectangle.Margin = new System.Windows.Thickness(marginRect, 304, 0, 0);
                    if (customImage)
                    {
                        userImageSmall.Margin = new System.Windows.Thickness(marginRect + 2, 306, 0, 0);
                    }
                    else
                    {
                        userImageSmall.Visibility = System.Windows.Visibility.Hidden;
                        childFirstLetter.Margin = new System.Windows.Thickness(marginRect + 2, 306, 0, 0);
                    }

                    // The name starts 28 pixels into the strip, past the 26-pixel circle and its
                    // 2-pixel inset. "Emily" gets a 54-pixel label at x=337.
                    widthChild = widthRect - 28;
                    childProfileLabel.Width = widthChild;
                    childProfileLabel.Margin = new System.Windows.Thickness(marginRect + 28, 303, 0, 0);
                }
            }

        }
        /// <summary>
        /// Its initializer runs before the constructor body, so the flag is false unless a remote
        /// picture was loaded.
        /// </summary>
        bool customImage = false;
        private void doneClick(object sender, RoutedEventArgs e)
        {
            // The next page receives winUserList, the shared profile dictionary and the saved
            // activity time. The existing* copies are not passed on.
            NavigationService.Navigate(new SelectUserNew(winUserList, childList, lastActivityTime));
        }
    }
}
