/*
 * Builds a page that shows each Windows user as a picture with name, account type and an optional
 * child-profile pill, then sends the user to the next page on a click. The constructor does all
 * the layout in code, placing controls into UserImagePanel four to a scroll page, with a row of
 * page dots in ellipsePanel that scroll the view when clicked. Every click handler first checks
 * lastActivityTime against a 15-minute limit and goes back to Login when it has passed. Otherwise
 * it refreshes the timestamp and passes the user list, child map and timestamp on to the next
 * page. The update check downloads a metadata text, cuts it apart with the before and after
 * helpers, and compares version numbers to choose the next page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.Diagnostics;
using System.Net;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for SelectUserNew.xaml
    /// </summary>
    public partial class SelectUserNew
    {
        /// <summary>
        /// Users in display order; the same list object is handed on to every page this one
        /// navigates to.
        /// </summary>
        private List<WinUser> winUserList = new List<WinUser>();
        /// <summary>
        /// Keyed by the value of WinUser.getChildId(); only the entry's thumbnail string is read
        /// here, to draw the child badge.
        /// </summary>
        private Dictionary<String, ChildInfo> childList = new Dictionary<string, ChildInfo>();
        /// <summary>
        /// Compared against the server version in Updates_clicked and passed to both result pages.
        /// </summary>
        private String currentVersion = "3.0.367";
        /// <summary>
        /// This field and the next two stay empty until Updates_clicked parses the downloaded
        /// metadata.
        /// </summary>
        private String newVersion = "";
        private String newVersionInfo = "";
        private String downloadUrl = "";
        /// <summary>
        /// Basis of the 15-minute inactivity rule; handlers compare DateTime.Now with it and
        /// overwrite it only when the action is allowed.
        /// </summary>
        private DateTime lastActivityTime;
        /// <summary>
        /// One dot per scroll page of four users; filled by the constructor and recoloured by
        /// dotEllipseLeftDown by walking the array in order.
        /// </summary>
        private Ellipse[] dotEllipseList;
        /// <summary>
        /// One tooltip per user, read in the layout loop by controlCount, which stays in step with
        /// the position of winUser in winUserList.
        /// </summary>
        private ToolTip[] childTip;

        /// <summary>
        /// The fields are assigned before InitializeComponent, and all later layout reads the named
        /// XAML elements, so that call must come before any of the layout code.
        /// </summary>
        public SelectUserNew(List<WinUser> wUserList, Dictionary<String, ChildInfo> childList, DateTime lastActivity)
        {
            lastActivityTime = lastActivity;
            winUserList = wUserList;
            this.childList = childList;   
            InitializeComponent();

            // Both the normal and hover images are loaded up front; the hover image starts hidden
            // and the mouse enter and leave handlers swap the two.
            string str = AppDomain.CurrentDomain.BaseDirectory + "Images\\morefromalaiaicon.png";
            moreFromValtedorInactiveImage.Source = new BitmapImage(new Uri(str));

            str = AppDomain.CurrentDomain.BaseDirectory + "Images\\morefromalaiaiconhover.png";
            moreFromValtedorActiveImage.Source = new BitmapImage(new Uri(str));

            moreFromValtedorActiveImage.Visibility = Visibility.Hidden;

            str = AppDomain.CurrentDomain.BaseDirectory + "Images\\checkforupdatesicon.png";
            checkForUpdatesInactiveImage.Source = new BitmapImage(new Uri(str));

            str = AppDomain.CurrentDomain.BaseDirectory + "Images\\checkforupdatesiconhover.png";
            checkForUpdatesActiveImage.Source = new BitmapImage(new Uri(str));
            checkForUpdatesActiveImage.Visibility = Visibility.Hidden;

            int totalUserImageWidth = 0;

            // Account pictures are looked up as <shared app data>\Microsoft\User Account
            // Pictures\<user name>.bmp.
            String accountPicturesFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Microsoft\\User Account Pictures\\";

            int count = 0;
            // The loop counts pages of four, rounding up: for 9 users tempCount goes 9, 5, 1, -3,
            // giving 3 pages. It always runs at least once, so 0 to 4 users give 1 page.
            int tempCount = winUserList.Count; ;
            int wpCount = 0;

            while (true)
            {
                wpCount++;
                tempCount = tempCount - 4;
                if (tempCount <= 0)
                    break;
            }

            // Each element is filled right below, so the dot loop never meets a null entry.
            dotEllipseList = new Ellipse[wpCount];

            for (int i = 0; i < wpCount; i++)
            {
                dotEllipseList[i] = new Ellipse();
            }

            int eCount = 0;
            // Each dot takes 26 units (16 wide plus 10 spacing); for 3 pages this is (700 - 78) /
            // 2 = 311.
            int offsetValue = (700 - (wpCount * 26))/2;
            int xMargin = 0;

            bool isChild = false;

            // A single user with a child id other than "0" is enough to move the dot row down.
            foreach (WinUser wUser in winUserList)
            {
                if (wUser.getChildId() != "0")
                {
                    isChild = true;
                    break;
                }
            }

            // The dot row moves lower (363 instead of 334) when any user shows a child pill.
            if (isChild)
                ellipsePanel.Margin = new Thickness(0, 363, 0, 0);
            else
                ellipsePanel.Margin = new Thickness(0, 334, 0, 0);

            // xMargin is cumulative: with offset 311 the left margins come out 311, 337, 363, and
            // so on.
            foreach (Ellipse dot in dotEllipseList)
            {
                dot.Uid = (eCount).ToString();
                dot.Width = 16;
                dot.Height = 16;
                // The first dot starts filled, marking page 0 as the current page, matching the
                // scroll position at offset 0.
                if (eCount == 0)
                {
                    xMargin = offsetValue;
                    dot.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF003A9E");
                    dot.Margin = new Thickness(xMargin, 0, 0, 0);
                }
                else
                {
                    xMargin = xMargin + 26;
                    dot.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFAFAFA");
                    // Every dot after the first also gets a -16 top margin, while the first dot
                    // has a top margin of 0.
                    dot.Margin = new Thickness(xMargin, -16, 0, 0);
                }
                dot.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                dot.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                dot.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF003A9E");
                dot.StrokeThickness = 2;
                this.ellipsePanel.Children.Add(dot);
                ellipsePanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                // The lambda captures this iteration's dot, and dotEllipseLeftDown finds its page
                // by comparing array entries to it by reference.
                dot.PreviewMouseLeftButtonDown += (object sender, System.Windows.Input.MouseButtonEventArgs e) => dotEllipseLeftDown(sender, e, dot, wpCount);
                eCount++;
            }

            // With four or fewer users there is only one page, so the dots are hidden and the
            // scrollbar is disabled further down.
            if (winUserList.Count <= 4)
            {
                ellipsePanel.Visibility = Visibility.Hidden;
            }

            // Tooltips are created here and filled in the loop below.
            childTip = new ToolTip[winUserList.Count];
            for (int i = 0; i < winUserList.Count; i++)
            {
                childTip[i] = new ToolTip();
            }

            int controlCount = 0;

            // Each user adds four children to UserImagePanel in fixed order: picture, name label,
            // account-type label, then the child pill panel.
            foreach (WinUser winUser in winUserList)
            {
                String imagePath = accountPicturesFolder + winUser.getUserName() + ".bmp";
                ImageBrush myImageBrush = new ImageBrush();
                // If there is no account picture, the bundled default image is used. If that file
                // is also missing, the brush has no image, but imagePath still holds the default
                // path, which the click handler receives.
                if (File.Exists(imagePath))
                {
                    myImageBrush.ImageSource = new BitmapImage(new Uri(imagePath));
                }
                else
                {
                    imagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\defaultprofileimage.png";
                    if(File.Exists(imagePath))
                    {
                        myImageBrush.ImageSource = new BitmapImage(new Uri(imagePath));     
                    }                    
                }

                Ellipse ep = new Ellipse();
                var rs = this.FindResource("UserEllipse") as Style;
                ep.Style = rs;
                ep.Fill = myImageBrush;
                ep.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFF2F3FF");
                ep.StrokeThickness = 10;
                // The lambda captures this user and the chosen image path; the click goes to
                // imageLeftDown.
                ep.PreviewMouseLeftButtonDown += (object sender, System.Windows.Input.MouseButtonEventArgs e) => imageLeftDown(sender, e, winUser, imagePath);

                // The same margin rule is repeated for each element of a user: the first user's
                // elements are pushed right by 200, 120 or 55 when there are 1, 2 or 3 users, and
                // every later user gets a left gap of 30.
                if (count == 0)
                {
                    if (winUserList.Count == 1)
                        ep.Margin = new Thickness(200, 0, 0, 0);
                    else if (winUserList.Count == 2)
                        ep.Margin = new Thickness(120, 0, 0, 0);
                    else if (winUserList.Count == 3)
                        ep.Margin = new Thickness(55, 0, 0, 0);
                    else
                        ep.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                    ep.Margin = new Thickness(30, 0, 0, 0);

                // Each user adds 130 to the width, so 6 users give 780.
                totalUserImageWidth = totalUserImageWidth + 130;

                // A different stroke colour marks users who have a child profile.
                if (winUser.getChildId() != "0")
                {
                    ep.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF003A9E");
                }

                this.UserImagePanel.Children.Add(ep);
                UserImagePanel.Orientation = System.Windows.Controls.Orientation.Vertical;

                Label l2 = new Label();
                // Names longer than 10 characters are cut to 9 plus "...": "Administrator" becomes
                // "Administr...".
                if(winUser.getUserName().Length <= 10)
                        l2.Content = winUser.getUserName();
                    else
                        l2.Content = winUser.getUserName().Substring(0, 9) + "...";

                ToolTip tt = new ToolTip();
                tt.FontSize = 12;
                tt.SetValue(System.Windows.Controls.ToolTip.FontWeightProperty, FontWeights.Normal);
                tt.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF191919");
                tt.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFAFAFA");
                tt.BorderThickness = new Thickness(1);
                tt.HasDropShadow = true;
                tt.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDBDBDB");
                tt.Content = winUser.getUserName();
                tt.VerticalOffset = 0;
                tt.HorizontalOffset = 10;
                tt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                tt.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                tt.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                tt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                tt.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                // The full-name tooltip is hidden when the label already shows the whole name.
                if (winUser.getUserName().Length <= 10)
                    tt.Visibility = Visibility.Hidden;

                l2.ToolTip = tt;

                l2.FontSize = 14;
                l2.SetValue(System.Windows.Controls.ToolTip.FontWeightProperty, FontWeights.SemiBold);

                l2.Height = 28;
                l2.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                if (count == 0)
                {
                    if (winUserList.Count == 1)
                        l2.Margin = new Thickness(200, 0, 0, 0);
                    else if (winUserList.Count == 2)
                        l2.Margin = new Thickness(120, 0, 0, 0);
                    else if (winUserList.Count == 3)
                        l2.Margin = new Thickness(55, 0, 0, 0);
                    else
                        l2.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                    l2.Margin = new Thickness(30, 0, 0, 0);
                l2.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                l2.Width = 100;
                l2.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF191919");
                l2.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                l2.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                this.UserImagePanel.Children.Add(l2);
                UserImagePanel.Orientation = System.Windows.Controls.Orientation.Vertical;

                Label l = new Label();
                l.Content = winUser.getUserType();
                l.FontSize = 14;
                l.SetValue(System.Windows.Controls.ToolTip.FontWeightProperty, FontWeights.Normal);
                l.Height = 32;

                l.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                if (count == 0)
                {
                    if (winUserList.Count == 1)
                        l.Margin = new Thickness(200, 0, 0, 0);
                    else if (winUserList.Count == 2)
                        l.Margin = new Thickness(120, 0, 0, 0);
                    else if (winUserList.Count == 3)
                        l.Margin = new Thickness(55, 0, 0, 0);
                    else
                        l.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                    l.Margin = new Thickness(30, 0, 0, 0);
                l.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                l.Width = 102;
                l.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF353535");
                l.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                l.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                this.UserImagePanel.Children.Add(l);
                UserImagePanel.Orientation = System.Windows.Controls.Orientation.Vertical;

                bool ibgImage = false;
                Ellipse ibgEllipseImage = new Ellipse();
                ibgEllipseImage.Width = 26;
                ibgEllipseImage.Height = 26;
                Label ibgTextImage = new Label();
                ibgTextImage.Content = "";
                ibgTextImage.FontSize = 12;
                ibgTextImage.Visibility = Visibility.Hidden;
                ibgTextImage.Height = 26;
                ibgTextImage.Width = 26;
                ibgTextImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                ibgTextImage.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                ibgTextImage.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                ibgTextImage.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                // A child id missing from childList leaves userInfo empty, which leads to the
                // letter badge below.
                String userId = winUser.getChildId();
                String userInfo = "";
                if (childList.ContainsKey(userId))
                {
                    userInfo = childList[userId].getThumbnail();
                }
                
                    // Any thumbnail string containing "http" (and so also "https") is loaded as a
                    // remote image inside a circle clipped to 26 by 26.
                    if (userInfo.Contains("https") || userInfo.Contains("http"))
                    {
                        ImageBrush ibgImageBrush = new ImageBrush();
                        ibgImageBrush.ImageSource = new BitmapImage(new Uri(userInfo));
                        ibgEllipseImage.Fill = ibgImageBrush;
                        EllipseGeometry ibgEllipseGeometry = new EllipseGeometry(new System.Windows.Point(13, 13), 13, 13);
                        ibgEllipseImage.Clip = ibgEllipseGeometry;
                        // This margin is replaced in the ibgImage branch below.
                        ibgEllipseImage.Margin = new Thickness(-95, 3, 0, 0);
                        ibgImage = true;

                    }
                    else
                    {
                        // The colour is read from the first "(...)" after "bg_color". For
                        // "bg_color(12,200,7)" the pieces are 12, 200 and 7.
                        if (userInfo.Contains("bg_color"))
                        {
                            String bgColorString = after(userInfo, "bg_color");
                            bgColorString = after(bgColorString, "(");
                            bgColorString = before(bgColorString, ")");

                            String bgHexString = "#FF";
                            // Convert.ToInt32 accepts spaces around the digits. A missing comma or
                            // bracket yields an empty piece, which throws a FormatException that
                            // nothing here catches.
                            int bgRgbR = Convert.ToInt32(before(bgColorString, ","));
                            bgColorString = after(bgColorString, ",");
                            int bgRgbG = Convert.ToInt32(before(bgColorString, ","));
                            bgColorString = after(bgColorString, ",");
                            int bgRgbB = Convert.ToInt32(bgColorString);

                            // Each channel is padded to two hex digits, so 12, 200, 7 become
                            // "#FF0CC807".
                            String tempHexS = bgRgbR.ToString("X");
                            if (tempHexS.Length == 1)
                                tempHexS = "0" + tempHexS;
                            bgHexString += tempHexS;
                            tempHexS = bgRgbG.ToString("X");
                            if (tempHexS.Length == 1)
                                tempHexS = "0" + tempHexS;
                            bgHexString += tempHexS;
                            tempHexS = bgRgbB.ToString("X");
                            if (tempHexS.Length == 1)
                                tempHexS = "0" + tempHexS;
                            bgHexString += tempHexS;
                            ibgTextImage.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(bgHexString);
                            EllipseGeometry ibgEllipseGeometry = new EllipseGeometry(new System.Windows.Point(13, 13), 13, 13);
                            ibgTextImage.Clip = ibgEllipseGeometry;
                            // With a background colour, the image ellipse is hidden and disabled;
                            // the text label carries the badge instead.
                            ibgEllipseImage.Visibility = Visibility.Hidden;
                            ibgEllipseImage.IsEnabled = false;
                        }
                        ibgTextImage.FontWeight = FontWeights.SemiBold;
                        // The badge shows "D" for the web-filtering-disabled entry, otherwise the
                        // first character of the child name. ElementAt(0) throws on an empty name.
                        if (winUser.getChildUser().Contains("DISABLE WEB FILTERING"))
                            ibgTextImage.Content = "D";
                        else
                            ibgTextImage.Content = winUser.getChildUser().ElementAt(0);
                        // The letter badge is made visible only for non-URL thumbnails and only
                        // when the child is not the disabled-filtering entry.
                        if (!userInfo.Contains("https") && !userInfo.Contains("http") && !winUser.getChildUser().Contains("DISABLE WEB FILTERING"))
                        {
                            ibgTextImage.Visibility = Visibility.Visible;
                            // text_color is parsed the same way as bg_color and sets the letter
                            // colour.
                            if (userInfo.Contains("text_color"))
                            {
                                String bgColorString = after(userInfo, "text_color");
                                bgColorString = after(bgColorString, "(");
                                bgColorString = before(bgColorString, ")");

                                String bgHexString = "#FF";
                                int bgRgbR = Convert.ToInt32(before(bgColorString, ","));
                                bgColorString = after(bgColorString, ",");
                                int bgRgbG = Convert.ToInt32(before(bgColorString, ","));
                                bgColorString = after(bgColorString, ",");
                                int bgRgbB = Convert.ToInt32(bgColorString);

                                String tempHexS = bgRgbR.ToString("X");
                                if (tempHexS.Length == 1)
                                    tempHexS = "0" + tempHexS;
                                bgHexString += tempHexS;
                                tempHexS = bgRgbG.ToString("X");
                                if (tempHexS.Length == 1)
                                    tempHexS = "0" + tempHexS;
                                bgHexString += tempHexS;
                                tempHexS = bgRgbB.ToString("X");
                                if (tempHexS.Length == 1)
                                    tempHexS = "0" + tempHexS;
                                bgHexString += tempHexS;
                                ibgTextImage.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(bgHexString);
                            }
                        }
                    }
                    // Only one of the two badge controls is added to the pill below, so only that
                    // one gets its final position here.
                    if (ibgImage)
                    {
                        ibgEllipseImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        ibgEllipseImage.Margin = new Thickness(-95, 0, 0, 0);
                    }
                    else
                    {
                        ibgTextImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        ibgTextImage.Margin = new Thickness(-95, 3, 0, 0);
                    }
                    
                // Users without a child (id "0") still get both badge controls, but they are
                // hidden, so the rows stay aligned.
                if (winUser.getChildId() == "0")
                {
                    ibgEllipseImage.Visibility = Visibility.Hidden;
                    ibgTextImage.Visibility = Visibility.Hidden;
                }

                Label cuname = new Label();
                int upcaseval = 0;

                // Child names longer than 8 characters are cut shorter when they hold 4 or more
                // capital letters. "HomeworkTime" (2 capitals) becomes "Homewor...", while
                // "DISABLE WEB FILTERING" becomes "DISABL...".
                if (winUser.getChildUser().Length <= 8)
                    cuname.Content = winUser.getChildUser();
                else
                {
                    for (int i = 0; i < winUser.getChildUser().Length; i++)
                    {
                        if (char.IsUpper(winUser.getChildUser().ElementAt(i)))
                            upcaseval++;
                    }

                    if (upcaseval >= 4)
                    {
                        cuname.Content = winUser.getChildUser().Substring(0, 6) + "...";
                    }
                    else
                    {
                        cuname.Content = winUser.getChildUser().Substring(0, 7) + "...";
                    }
                }

                if (winUser.getChildId() == "0")
                {
                    cuname.Visibility = Visibility.Hidden;
                }

                // controlCount matches this user's index, so each user gets its own prepared
                // tooltip.
                ToolTip ct = childTip[controlCount];
                ct.FontSize = 11;
                ct.SetValue(System.Windows.Controls.ToolTip.FontWeightProperty, FontWeights.Regular);
                ct.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF353535");
                ct.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFAFAFA");
                ct.BorderThickness = new Thickness(1);
                ct.HasDropShadow = true;
                ct.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDBDBDB");
                ct.Content = winUser.getChildUser();
                ct.VerticalOffset = 0;
                ct.HorizontalOffset = 10;
                ct.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                ct.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                ct.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                ct.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                ct.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                // As with the user name, the tooltip is shown only when the child name was cut.
                if (winUser.getChildUser().Length <= 8)
                    ct.Visibility = Visibility.Hidden;

                cuname.ToolTip = ct;

                cuname.FontSize = 16;
                cuname.SetValue(System.Windows.Controls.ToolTip.FontWeightProperty, FontWeights.SemiBold);

                cuname.Height = 32;
                cuname.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                cuname.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                // Every branch gives -74, which pulls the child name back to the left over the
                // rounded rectangle added before it.
                if (count == 0)
                {
                    if (winUserList.Count == 1)
                        cuname.Margin = new Thickness(-74, 0, 0, 0);
                    else
                        cuname.Margin = new Thickness(-74, 0, 0, 0);
                }
                else
                    cuname.Margin = new Thickness(-74, 0, 0, 0);
                cuname.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                cuname.Width = 70;
                cuname.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF191919");
                cuname.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                cuname.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;

                // The pill is a WrapPanel of three parts: a rounded rectangle, then the badge,
                // then the child name. The badge and name use negative margins to sit on top of
                // the rectangle.
                WrapPanel childPanel = new WrapPanel();
                Rectangle cuscrectangle = new Rectangle();
                cuscrectangle.Width = 100;
                cuscrectangle.Height = 32;
                cuscrectangle.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFFFF");
                cuscrectangle.RadiusX = 16;
                cuscrectangle.RadiusY = 16;
                cuscrectangle.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDDDDDD");
                cuscrectangle.StrokeThickness = 1;
                if (count == 0)
                {
                    if (winUserList.Count == 1)
                        cuscrectangle.Margin = new Thickness(200, 0, 0, 0);
                    else if (winUserList.Count == 2)
                        cuscrectangle.Margin = new Thickness(120, 0, 0, 0);
                    else if (winUserList.Count == 3)
                        cuscrectangle.Margin = new Thickness(55, 0, 0, 0);
                    else
                        cuscrectangle.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                    cuscrectangle.Margin = new Thickness(30, 0, 0, 0);
                if (winUser.getChildId() == "0")
                    cuscrectangle.Visibility = Visibility.Hidden;

                childPanel.Children.Add(cuscrectangle);
                // Only the badge kind chosen above goes into the pill.
                if (ibgImage)
                    childPanel.Children.Add(ibgEllipseImage);
                else
                    childPanel.Children.Add(ibgTextImage);
                childPanel.Children.Add(cuname);
                this.UserImagePanel.Children.Add(childPanel);
                UserImagePanel.Orientation = System.Windows.Controls.Orientation.Vertical;

                count++;
                controlCount++;
            }
            // Four or more users give 520 or more; the panel is widened then, so the scroll viewer
            // has content to scroll.
            if (totalUserImageWidth >= 500)
            {
                UserImagePanel.Width = totalUserImageWidth;
            }

            // At most one page, so horizontal scrolling is turned off.
            if (winUserList.Count <= 4)
            {
                UserImageScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

        }

        /// <summary>
        /// Finds the clicked dot's page by position in dotEllipseList. It scrolls to that page,
        /// fills that dot and clears all the others.
        /// </summary>
        private void dotEllipseLeftDown(object sender, System.Windows.Input.MouseButtonEventArgs e, Ellipse clickedDot, int eCount)
        {
            int xpPos = 0;
            foreach (Ellipse dot in dotEllipseList)
            {
                if (dot == clickedDot)
                {
                    switch (xpPos)
                    {
                        case 0:
                            UserImageScroll.ScrollToHorizontalOffset(0);
                            break;
                        default:
                            // Each page is 490 plus a 30 gap, so page 1 scrolls to 520 and page 2
                            // to 1040.
                            UserImageScroll.ScrollToHorizontalOffset(xpPos * 490 + xpPos * 30);
                            break;
                    }
                    dot.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF003A9E");
                }
                else
                {
                    dot.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFAFAFA");
                }
                xpPos++;
            }
        }

        /// <summary>
        /// Either sends the user back to Login after more than 15 minutes of inactivity, or opens
        /// the web filter page for the clicked user, with its picture path and the shared lists.
        /// </summary>
        private void imageLeftDown(object sender, System.Windows.Input.MouseButtonEventArgs e, WinUser winUser, String imagePath)
        {
            // The log file is opened by a relative name, so it is created in the process's current
            // working directory.
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " SelectUserNew left down user " + winUser.getUserName().ToString() + Environment.NewLine);
            DateTime tempDt = DateTime.Now;

            // For example, a lastActivityTime 16 minutes ago gives 16 > 15, so the session goes
            // back to Login and the timestamp is not refreshed.
            if (tempDt.Subtract(lastActivityTime).TotalMinutes > 15)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " SelectUserNew more than 15" + Environment.NewLine);
                this.NavigationService.Navigate(new Login());
            }
            else
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " SelectUserNew less than 15" + Environment.NewLine);
                // The refreshed timestamp is what the next page receives, so its own 15-minute
                // limit starts from this click.
                lastActivityTime = DateTime.Now;
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " SelectUserNew about to load web filter new " + Environment.NewLine);
                this.NavigationService.Navigate(new ChangeWebFilterNew(winUserList, winUser, imagePath, childList, lastActivityTime));
            }
        }

        /// <summary>
        /// This handler and the three after it swap the paired hover images; enter shows the hover
        /// image and leave restores the normal one.
        /// </summary>
        private void moreFromValtedorMouseEnter(object sender, System.EventArgs e)
        {
            moreFromValtedorInactiveImage.Visibility = Visibility.Hidden;
            moreFromValtedorActiveImage.Visibility = Visibility.Visible;
        }

        private void checkForUpdatesMouseEnter(object sender, System.EventArgs e)
        {
            checkForUpdatesInactiveImage.Visibility = Visibility.Hidden;
            checkForUpdatesActiveImage.Visibility = Visibility.Visible;
        }
        private void checkForUpdatesMouseLeave(object sender, System.EventArgs e)
        {
            checkForUpdatesActiveImage.Visibility = Visibility.Hidden;
            checkForUpdatesInactiveImage.Visibility = Visibility.Visible;
        }
        private void moreFromValtedorMouseLeave(object sender, System.EventArgs e)
        {
            moreFromValtedorActiveImage.Visibility = Visibility.Hidden;
            moreFromValtedorInactiveImage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Downloads the update metadata, picks the download link for this OS, and navigates to
        /// either the update page or the up-to-date page.
        /// </summary>
        private void Updates_clicked(object sender, RoutedEventArgs e)
        {
            if (DateTime.Now.Subtract(lastActivityTime).TotalMinutes > 15)
            {
                this.NavigationService.Navigate(new Login());
            }
            else
            {
                lastActivityTime = DateTime.Now;
                updatesCheck.Content = "checking for updates...";
                String temp = "";
                try
                {
                    // Any exception while requesting or reading ends in the catch below, which
                    // shows an error text and returns without navigating.
                    WebRequest request = WebRequest.Create("https://downloads.vendor.example/windows8/client/UpdateInfo.meta");
                    request.Credentials = CredentialCache.DefaultCredentials;

                    // Get the response.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    
                    // Display the status.
                    Console.WriteLine(response.StatusDescription);

                    // Get the stream containing content returned by the server.
                    Stream dataStream = response.GetResponseStream();
                    // Open the stream using a StreamReader for easy access.
                    StreamReader reader = new StreamReader(dataStream);
                    String responseFromServer = reader.ReadToEnd();
                    // Get the content.
                    temp = responseFromServer;
                    // Closing the reader, stream and response releases the connection; these calls
                    // run only when no exception was thrown before them.
                    reader.Close();
                    dataStream.Close();
                    response.Close();
                }
                catch (Exception)
                {
                    updatesCheck.Content = "Network Error...Try again later.!";
                    return;
                }
                // Each field is read as the text after its "Key: " up to the next "\n". For
                // "Version: 3.1.0\nVersionInfo: ...\nDownloadUrl: a,b\n" newVersion becomes
                // "3.1.0".
                temp = after(temp, "Version: ");
                newVersion = before(temp, "\n");
                temp = after(temp, "\n");
                temp = after(temp, "VersionInfo: ");
                newVersionInfo = before(temp, "\n");
                temp = after(temp, "\n");
                temp = after(temp, "DownloadUrl: ");
                // before() returns "" when the separator is missing, so the DownloadUrl line needs
                // a trailing "\n" or downloadUrl ends up empty.
                downloadUrl = before(temp, "\n");

                Boolean isOS64bit = Environment.Is64BitOperatingSystem;

                // For "a-x86.exe,a-x64.exe" a 64-bit OS keeps "a-x64.exe". If no entry matches,
                // downloadUrl keeps the whole comma-joined text.
                String[] urlList = downloadUrl.Split(',');

                foreach (String url in urlList)
                {
                    if (isOS64bit)
                    {
                        if (url.Contains("x64"))
                        {
                            downloadUrl = url;
                            break;
                        }
                    }
                    else
                    {
                        if (url.Contains("x86"))
                        {
                            downloadUrl = url;
                            break;
                        }
                    }
                }

                // Compared part by part, so 4.0.0 is newer than 3.0.367; a version that does not
                // parse counts as no update.
                Version serverVersion;
                // new Version(currentVersion) parses the field above, so currentVersion must stay
                // a valid dotted version string.
                if (Version.TryParse(newVersion, out serverVersion) && serverVersion > new Version(currentVersion))
                {
                    this.NavigationService.Navigate(new NewUpdateAvailable(winUserList, downloadUrl, newVersion, newVersionInfo, currentVersion, childList, lastActivityTime));
                }
                else
                {
                    // The false argument is passed to ValtedorUptodate as given.
                    this.NavigationService.Navigate(new ValtedorUptodate(winUserList, childList, currentVersion, false, lastActivityTime));
                }
            }
        }

        /// <summary>
        /// Applies the same 15-minute check, then opens the support page.
        /// </summary>
        private void more_clicked(object sender, RoutedEventArgs e)
        {
            if (DateTime.Now.Subtract(lastActivityTime).TotalMinutes > 15)
            {
                this.NavigationService.Navigate(new Login());
            }
            else
            {
                lastActivityTime = DateTime.Now;
                // UseShellExecute lets the OS open the URL in the default handler rather than
                // running it as a program.
                Process.Start(new ProcessStartInfo("https://www.vendor.example/support") { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Returns the text before the first match of pos, or "" when pos is absent:
        /// before("3.1\nX", "\n") gives "3.1".
        /// </summary>
        public String before(String input, String pos)
        {
            int start = input.IndexOf(pos);
            if (start == -1)
                return "";
            else
                return input.Substring(0, start);

        }

        /// <summary>
        /// Returns the text after the first match of pos, or "" when pos is absent, so chained
        /// calls collapse to "" once any key is missing.
        /// </summary>
        public String after(String input, String pos)
        {
            int end = input.IndexOf(pos);
            if (end == -1)
                return "";
            else
                return input.Substring(end + pos.Length);
        }
    }
}
