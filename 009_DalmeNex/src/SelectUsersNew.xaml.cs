/*
 * Loads the user accounts of a Windows domain, groups them into organisational units parsed from
 * each account's distinguished name, and lets the operator pick users before moving on to a
 * ChangeWebFilter page. On first use, the constructor starts a BackgroundWorker:
 * getNetworkUsersList fills orgList, ouList and userList, and on completion initializeTreeView
 * builds the tree. Otherwise the constructor reuses dictionaries passed in and builds the tree at
 * once. Selecting a tree node calls Organisation_Selected, which draws that unit's user tiles
 * through getInnerWrapPanel. Tile clicks and the header's Select All box add to or remove from
 * selectedUsers. Whether selectedUsers is empty decides whether MapToValtedorButton is enabled,
 * and clicking the button hands the selection and the shared dictionaries to the next page.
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
using System.Windows.Shapes;
using System.ServiceProcess;
using System.DirectoryServices;
using System.IO;
using System.Xml.Serialization;
using System.Management;
using System.Security.Principal;
using System.DirectoryServices.AccountManagement;
using System.Text.RegularExpressions;
using ValtedorWebApiRequest;
using ValtedorWebApiResponse;

namespace DalmeNex
{
    /// <summary>
    /// Interaction logic for SelectUsersNew.xaml
    /// </summary>
    public partial class SelectUsersNew : Page
    {
        /// <summary>
        /// Units keyed by the path string that getNetworkUsersList builds (outermost OU first, e.g.
        /// "East,OU=Sales"). Keys without "OU=" are top-level units. The same key is stored in each
        /// TreeViewItem.Uid and later used to look the unit up.
        /// </summary>
        private Dictionary<string, OrganisationUnit> orgList = new Dictionary<string, OrganisationUnit>();
        /// <summary>
        /// Built in code rather than XAML; initializeTreeView fills it and places it inside
        /// OUListScroll.
        /// </summary>
        private TreeView ADTree = new TreeView();
        /// <summary>
        /// Received from the constructor and only passed on to ChangeWebFilter.
        /// </summary>
        private Dictionary<int, string> childList = new Dictionary<int, string>();
        /// <summary>
        /// Users grouped by the same unit path that WinUser.getOrganisationUnit returns. The
        /// select-all handlers read it, and getUserSettingsFromServeruserMaps walks it to attach
        /// mapping data.
        /// </summary>
        private Dictionary<string, List<WinUser>> userList = new Dictionary<string, List<WinUser>>();
        private Dictionary<string, int> ouUsersCount = new Dictionary<string, int>();
        /// <summary>
        /// Keyed by account name (sAMAccountName), so a user picked in several ways is held once.
        /// Whether it is empty or not is what enables or disables MapToValtedorButton.
        /// </summary>
        private Dictionary<string, WinUser> selectedUsers = new Dictionary<string, WinUser>();
        /// <summary>
        /// Keyed by unit path and set by the header checkbox handlers.
        /// </summary>
        private Dictionary<string, Boolean> selectAllStatus = new Dictionary<string, Boolean>();
        /// <summary>
        /// Distinct unit values met while reading accounts; used to create one empty list per unit
        /// in userList before users are distributed.
        /// </summary>
        private List<string> ouList = new List<string>();
        /// <summary>
        /// Mapping data keyed by account name; getUserSettingsFromServeruserMaps copies childId and
        /// childName from it onto matching users.
        /// </summary>
        private Dictionary<string, responseUserMap> serverUserMaps = new Dictionary<string, responseUserMap>();
        /// <summary>
        /// Source of the domain name in the constructor, and passed on unchanged to
        /// ChangeWebFilter.
        /// </summary>
        private requestIntegration rIntegration;
        /// <summary>
        /// Domain queried by getNetworkUsersList; also used as the tree's Name.
        /// </summary>
        private String domainName = "";
        /// <summary>
        /// Returns the text before the first occurrence of pos, e.g. before("East,OU=Sales",
        /// ",OU=") gives "East". Returns "" when pos is absent, which is indistinguishable from pos
        /// sitting at index 0.
        /// </summary>
        public String before(String input, String pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1) return "";
            else return input.Substring(0, index);
        }

        /// <summary>
        /// Returns the text after the first occurrence of pos, e.g. after("OU=Sales,DC=x", "OU=")
        /// gives "Sales,DC=x". Returns "" when pos is absent or ends the string.
        /// </summary>
        public String after(String input, String pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1) return "";
            else return input.Substring(index + pos.Length);
        }
        /// <summary>
        /// Removes the backslash escapes that distinguished names carry before special characters,
        /// turning an escaped backslash pair into a single backslash. Example: the characters
        /// a\,b\\c split on the pair into "a\,b" and "c", lose single backslashes to give "a,b" and
        /// "c", and rejoin as a,b\c.
        /// </summary>
        public void checkForBackslash(ref String input)
        {
            // The C# literal "\\\\" is two backslash characters; splitting on the pair first keeps
            // escaped backslashes from being stripped by the Replace below.
            String[] pieces = input.Split(new String[] { "\\\\" }, StringSplitOptions.None);
            for (int i = 0; i < pieces.Length; i++)
                pieces[i] = pieces[i].Replace("\\", string.Empty);
            input = string.Join("\\", pieces);

        }
        /// <summary>
        /// Fills sp with the right-hand header for one unit: truncated name, member count badge,
        /// "Members" label, and a Select All checkbox wired to the select-all handlers for uID. uID
        /// must be a key of orgList, and that unit's user list must not be null. Otherwise the
        /// count line throws, and Organisation_Selected, the caller inside a try, shows the
        /// no-users notice instead.
        /// </summary>
        public void getStackPanelHeader(String ouname, String uID, ref StackPanel sp)
        {
            // Log lines go to a relative file name, so they land in the process's current working
            // directory; "hh" is a 12-hour clock with no AM/PM marker.
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getStackPanelHeader()" + Environment.NewLine);
            var bc = new BrushConverter();

            sp.Width = 410;
            sp.Height = 43;
            sp.HorizontalAlignment = HorizontalAlignment.Center;
            sp.Orientation = Orientation.Horizontal;

            // Names of 15 or more characters are cut to 14 plus "...", e.g. a 20-character name
            // shows as 17 characters.
            if (ouname.Length >= 15)
            {
                ouname = ouname.Substring(0, 14) + "...";

            }

            Label orglbl = new Label();
            orglbl.Content = ouname;
            orglbl.Height = 43;
            orglbl.Margin = new Thickness(10, 0, 0, 0);
            orglbl.FontSize = 16;
            orglbl.HorizontalContentAlignment = HorizontalAlignment.Left;
            orglbl.FontWeight = FontWeights.SemiBold;
            orglbl.Foreground = (Brush)bc.ConvertFrom("#3c9ab9");
            orglbl.FontFamily = new FontFamily("Segoe UI");
            orglbl.HorizontalContentAlignment = HorizontalAlignment.Left;
            orglbl.VerticalAlignment = VerticalAlignment.Top;
            orglbl.Width = 160;

            sp.Children.Add(orglbl);

            Label userscountlbl = new Label();
            // The badge counts the unit's own list in orgList, the same list the tiles are drawn
            // from.
            userscountlbl.Content = orgList[uID].getUserList().Count;
            userscountlbl.HorizontalContentAlignment = HorizontalAlignment.Center;
            userscountlbl.VerticalContentAlignment = VerticalAlignment.Top;
            userscountlbl.Margin = new Thickness(0, -9, 0, 0);
            userscountlbl.FontFamily = new FontFamily("Segoe UI");
            userscountlbl.FontWeight = FontWeights.SemiBold;
            userscountlbl.FontSize = 16;
            userscountlbl.Foreground = (Brush)bc.ConvertFrom("#FFFFFFFF");
            userscountlbl.Background = (Brush)bc.ConvertFrom("#FF2aca97");
            userscountlbl.Width = 45;
            userscountlbl.Height = 27;
            sp.Children.Add(userscountlbl);

            Label memberslbl = new Label();
            memberslbl.Content = "Members";
            memberslbl.HorizontalContentAlignment = HorizontalAlignment.Center;
            memberslbl.VerticalContentAlignment = VerticalAlignment.Center;
            memberslbl.Margin = new Thickness(0, 2, 0, 14.5);
            memberslbl.FontFamily = new FontFamily("Segoe UI");
            memberslbl.FontWeight = FontWeights.Regular;
            memberslbl.FontSize = 16;
            memberslbl.Width = 79;
            memberslbl.Height = 29;
            memberslbl.Foreground = (Brush)bc.ConvertFrom("#575771");

            sp.Children.Add(memberslbl);

            CheckBox chk = new CheckBox();

            // WPF element names may only hold letters, digits and underscores and must not start
            // with a digit. Every other character in the path therefore becomes "_", and a leading
            // "_" is added, e.g. "East,OU=Sales" becomes "_East_OU_Sales" and the name
            // "_East_OU_SalesCheckBox".
            string uid = "_" + System.Text.RegularExpressions.Regex.Replace(orgList[uID].getOuPath(), "[^a-zA-Z0-9]", "_");
            chk.Name = uid + "CheckBox";

            chk.VerticalAlignment = VerticalAlignment.Center;
            chk.HorizontalAlignment = HorizontalAlignment.Center;
            chk.Margin = new Thickness(20, -7, 0, 0);
            ScaleTransform st = new ScaleTransform();
            st.ScaleX = 1.5;
            st.ScaleY = 1.5;
            chk.LayoutTransform = st;
            chk.BorderBrush = (Brush)bc.ConvertFrom("#999999");
            sp.Children.Add(chk);
            // The lambdas capture uID so the shared handlers know which unit's box was ticked.
            chk.Checked += (sender, e) => SelectAllEventHandler(sender, e, uID);
            chk.Unchecked += (sender, e) => UnSelectAllEventHandler(sender, e, uID);

            TextBlock selectAllText = new TextBlock();
            selectAllText.Text = "Select All";
            selectAllText.HorizontalAlignment = HorizontalAlignment.Center;
            selectAllText.FontSize = 16;
            selectAllText.FontWeight = FontWeights.Regular;
            selectAllText.Foreground = (Brush)bc.ConvertFrom("#FF999999");
            selectAllText.VerticalAlignment = VerticalAlignment.Center;
            selectAllText.Margin = new Thickness(5, -9, 0, 0);
            sp.Children.Add(selectAllText);

            sp.HorizontalAlignment = HorizontalAlignment.Left;
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getExpanderHeader() end" + Environment.NewLine);
        }

        /// <summary>
        /// Marks every user of the unit as selected and redraws its tiles in the selected state.
        /// userList must contain uID. A unit that only appears as the parent of other units gets an
        /// orgList entry but no userList entry, so the indexer would throw for it.
        /// </summary>
        public void SelectAllEventHandler(object sender, RoutedEventArgs e, String uID)
        {
            selectAllStatus[uID] = true;
            // Existing entries are overwritten rather than duplicated, so ticking the box twice or
            // after single picks leaves one entry per account name.
            foreach (WinUser winuser in userList[uID])
            {
                if (!selectedUsers.ContainsKey(winuser.getUserName()))
                    selectedUsers.Add(winuser.getUserName(), winuser);
                else
                    selectedUsers[winuser.getUserName()] = winuser;
            }
            // The button is enabled as soon as any user is selected, from this or any other unit.
            if (selectedUsers.Count > 0)
                changeMapToValtedor(true);

            StackPanel usersPanel = new StackPanel();
            usersPanel.Margin = new Thickness(10, 4, 0, 0);

            ScrollViewer sv = new ScrollViewer();
            sv.Name = "UserImageScroll";
            sv.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            sv.Width = 575;
            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.Margin = new Thickness(0, 0, 40, 0);

            WrapPanel outerWrapPanel = new WrapPanel();
            outerWrapPanel.Name = "OuterWrapPanel";
            outerWrapPanel.Margin = new Thickness(0, 0, 0, 0);
            outerWrapPanel.HorizontalAlignment = HorizontalAlignment.Left;
            outerWrapPanel.VerticalAlignment = VerticalAlignment.Top;
            outerWrapPanel.Height = 200;
            outerWrapPanel.Width = 400;

            outerWrapPanel.Children.Clear();
            int count = 0;
            // With no user list, the whole users area is replaced by an empty panel and the method
            // returns, dropping the header as well.
            if (orgList[uID].getUserList() != null)
            {
                count = orgList[uID].getUserList().Count;
            }
            else
            {
                StackPanel NotifyStackPanel = new StackPanel();

                UsersListScroll.Content = NotifyStackPanel;

                return;

            }
            // Tiles sit two to a row, so rows is count/2 rounded up. Five users give 3 rows and a
            // panel height of 3*65+43 = 238.
            int rows;
            if (count % 2 == 0)
                rows = count / 2;
            else
                rows = (count / 2) + 1;

            outerWrapPanel.Height = rows * 65 + 43;
            List<WrapPanel> innerWrapPanelList = new List<WrapPanel>();
            // The flag was set to true above, so tiles are always built with status 1 here,
            // showing every user without an account picture with the selection overlay.
            if (selectAllStatus[uID])
                innerWrapPanelList = getInnerWrapPanel(orgList[uID].getUserList(), 1);
            outerWrapPanel.Orientation = Orientation.Horizontal;
            WrapPanel checkWrapPanel = new WrapPanel();
            int i = 0;
            foreach (WrapPanel iwp in innerWrapPanelList)
            {
                outerWrapPanel.Children.Add(iwp);
                i++;
                if (i % 2 == 0)
                    outerWrapPanel.Orientation = Orientation.Horizontal;
                else
                    checkWrapPanel.Orientation = Orientation.Horizontal;
            }

            sv.Content = outerWrapPanel;
            sv.Margin = new Thickness(10, 10, 0, 0);
            usersPanel.Children.Add(sv);
            // Relies on the layout built by Organisation_Selected: a Border whose child StackPanel
            // ends with the tile area. The last child is removed and the rebuilt one appended, so
            // repeated ticks keep replacing the same slot. If the content is any other element,
            // such as the no-users Grid, myBorder is null and these lines throw.
            Border myBorder = UsersListScroll.Content as Border;
            StackPanel myStackPanel = myBorder.Child as StackPanel;
            myStackPanel.Children.RemoveAt(myStackPanel.Children.Count - 1);
            myStackPanel.Children.Add(usersPanel);
        }
        /// <summary>
        /// Reverses Select All for the unit: removes each of its users from selectedUsers,
        /// including ones picked one by one, then redraws the tiles from the current selection.
        /// </summary>
        public void UnSelectAllEventHandler(object sender, RoutedEventArgs e, String uID)
        {
            selectAllStatus[uID] = false;
            foreach (WinUser winuser in userList[uID])
            {
                selectedUsers.Remove(winuser.getUserName());
            }

            // The button is disabled only when nothing remains selected, so picks in other units
            // keep it enabled.
            if (!(selectedUsers.Count > 0))
                changeMapToValtedor(false);
            StackPanel usersPanel = new StackPanel();
            usersPanel.Margin = new Thickness(10, 4, 0, 0);

            ScrollViewer sv = new ScrollViewer();
            sv.Name = "UserImageScroll";
            sv.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            sv.Width = 575;
            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.Margin = new Thickness(0, 0, 40, 0);
            WrapPanel outerWrapPanel = new WrapPanel();
            outerWrapPanel.Name = "OuterWrapPanel";
            outerWrapPanel.Margin = new Thickness(0, 0, 0, 0);
            outerWrapPanel.HorizontalAlignment = HorizontalAlignment.Left;
            outerWrapPanel.VerticalAlignment = VerticalAlignment.Top;
            outerWrapPanel.Height = 200;
            outerWrapPanel.Width = 400;

            outerWrapPanel.Children.Clear();
            int count = 0;
            if (orgList[uID].getUserList() != null)
            {
                count = orgList[uID].getUserList().Count;
            }
            else
            {
                StackPanel NotifyStackPanel = new StackPanel();

                UsersListScroll.Content = NotifyStackPanel;
                return;
            }
            int rows;
            if (count % 2 == 0)
                rows = count / 2;
            else
                rows = (count / 2) + 1;
            outerWrapPanel.Height = rows * 65 + 43;

            // Status 0 makes getInnerWrapPanel check selectedUsers user by user instead of drawing
            // everyone as selected.
            var innerWrapPanelList = getInnerWrapPanel(orgList[uID].getUserList(), 0);
            outerWrapPanel.Orientation = Orientation.Horizontal;
            WrapPanel checkWrapPanel = new WrapPanel();
            int i = 0;
            foreach (WrapPanel iwp in innerWrapPanelList)
            {
                outerWrapPanel.Children.Add(iwp);

                i++;
                if (i % 2 == 0)
                    outerWrapPanel.Orientation = Orientation.Horizontal;
                else
                    checkWrapPanel.Orientation = Orientation.Horizontal;

            }

            sv.Content = outerWrapPanel;
            sv.Margin = new Thickness(10, 10, 0, 0);
            usersPanel.Children.Add(sv);
            // Same slot replacement as in SelectAllEventHandler; it needs the Border/StackPanel
            // layout from Organisation_Selected.
            Border myBorder = UsersListScroll.Content as Border;
            StackPanel myStackPanel = myBorder.Child as StackPanel;
            myStackPanel.Children.RemoveAt(myStackPanel.Children.Count - 1);
            myStackPanel.Children.Add(usersPanel);
        }

        /// <summary>
        /// Switches the button between its enabled look (semibold, green) and its disabled look
        /// (bold, grey). Callers pass true only when selectedUsers is non-empty and false only when
        /// it is empty.
        /// </summary>
        private void changeMapToValtedor(Boolean status)
        {
            var bc = new BrushConverter();
            if (status)
            {
                MapToValtedorButton.IsEnabled = true;
                MapToValtedorButton.SetValue(Control.FontWeightProperty, FontWeights.SemiBold);
                MapToValtedorButton.Background = (Brush)bc.ConvertFrom("#FF00AE8D");
            }
            else
            {
                MapToValtedorButton.IsEnabled = false;
                MapToValtedorButton.SetValue(Control.FontWeightProperty, FontWeights.Bold);
                MapToValtedorButton.Background = (Brush)bc.ConvertFrom("#FF959595");

            }

        }
        /// <summary>
        /// Adds the unit for oupath to orgList and links it under its parent, creating missing
        /// parents by recursion, and returns the new unit or null if the path was already known.
        /// For "East,OU=Sales": rootOU is "East", the name is "Sales", the parent name is "East",
        /// and the parent key is "East". The unit is stored under the full path and added as a
        /// sub-unit of "East", which is first created as a top-level unit if absent.
        /// </summary>
        private OrganisationUnit createOUInstance(string oupath)
        {
            if (!orgList.ContainsKey(oupath))
            {
                OrganisationUnit newOU = new OrganisationUnit();
                String rootOU = String.Empty, parentOU = String.Empty, ouName = String.Empty, ouPath = String.Empty;
                if (oupath.Contains("OU="))
                {
                    rootOU = before(oupath, ",OU=");
                    newOU.setRootOU(rootOU);
                    // Takes the text after the last "OU=", so the deepest unit's name becomes the
                    // display name.
                    ouName = after(oupath.Substring(oupath.LastIndexOf("OU=")), "OU=");
                    newOU.setOuName(ouName);
                    string[] ouCat = Regex.Split(oupath, ",OU=");
                    // With the path split on ",OU=", the second-to-last piece is the immediate
                    // parent's name, e.g. "B" for "A,OU=B,OU=C".
                    parentOU = ouCat[ouCat.Length - 2];
                    newOU.setParentOU(parentOU);
                    // The parent's key is everything before the last ",OU=", e.g. "A,OU=B" for
                    // "A,OU=B,OU=C"; that string is the key the parent is stored under in orgList.
                    ouPath = oupath.Substring(0, oupath.LastIndexOf(",OU="));
                    newOU.setOuPath(oupath);


                }
                else
                {
                    // A path without "OU=" is a top-level unit; its name and path are the whole
                    // string, and rootOU stays empty, so no parent link is made.
                    ouName = oupath;
                    newOU.setOuName(ouName);
                    newOU.setOuPath(oupath);
                }


                if (rootOU == string.Empty)
                {
                    orgList.Add(oupath, newOU);
                }
                else
                {
                    // The unit is stored before its parent is looked up, so the recursive call
                    // below works on a different key and cannot meet this one.
                    orgList.Add(oupath, newOU);


                    if (orgList.ContainsKey(ouPath))
                    {

                        orgList[ouPath].addSubOU(newOU);
                    }
                    else
                    {
                        createOUInstance(ouPath);
                        orgList[ouPath].addSubOU(newOU);
                    }
                }

                // A null return tells getNetworkUsersList that the unit already exists and the
                // user must be added to the stored instance.
                return newOU;
            }
            else
                return null;
        }
        /// <summary>
        /// Builds the organisation tree and the initial prompt; it runs on the UI thread, either
        /// from the constructor or from RunWorkerCompleted. Mapping data is applied to the users
        /// first, so the child labels are already set when tiles are drawn later.
        /// </summary>
        private void initializeTreeView()
        {

            StackPanel OUListStackPanel = new StackPanel();
            ADTree.Name = domainName;

            getUserSettingsFromServeruserMaps(serverUserMaps);

            foreach (KeyValuePair<String, OrganisationUnit> node in orgList)
            {
                // Only keys without "OU=" are top-level units; deeper units are reached through
                // getOrganisationTreeNodes' recursion over sub-unit lists.
                if (!node.Key.Contains("OU="))
                {

                    TreeViewItem headnode = getOrganisationTreeNodes(node.Value);
                    ADTree.Items.Add(headnode);
                }
            }

            ADTree.HorizontalAlignment = HorizontalAlignment.Left;
            ADTree.BorderThickness = new Thickness(0);

            // The cast with "as" leaves the default style if the page resource is missing or of
            // another type.
            ADTree.Style = (this.Resources["ADTreeStyle"]) as Style;

            OUListStackPanel.Children.Add(ADTree);
            OUListStackPanel.HorizontalAlignment = HorizontalAlignment.Left;
            OUListScroll.Content = OUListStackPanel;
            // The info image is loaded from an Images folder under the application's base
            // directory as an absolute file URI.
            string notifyImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\icn_info.png";
            Notify.Source = new BitmapImage(new Uri(notifyImagePath));
            NotifyText.Text = "Select any organization" + Environment.NewLine + "to list the users";
            NotifyText.TextAlignment = TextAlignment.Center;
            NotifyText.TextWrapping = TextWrapping.WrapWithOverflow;
            NotifyText.FontFamily = new FontFamily("Segoe UI");
            NotifyText.FontWeight = FontWeights.SemiBold;
            NotifyText.FontSize = 18;
            NotifyText.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#5e5f6f");
        }

        /// <summary>
        /// Builds one tree item per unit, recursing into sub-units, so the tree's depth equals the
        /// nesting depth of the paths. Uid carries the orgList key that Organisation_Selected uses
        /// to find the unit.
        /// </summary>
        private TreeViewItem getOrganisationTreeNodes(OrganisationUnit ou)
        {
            TreeViewItem headnode = new TreeViewItem();
            // TreeViewItem.Selected and Unselected are bubbling routed events and e.Handled is
            // never set, so these handlers also run on each ancestor item of the one that changed.
            headnode.Unselected += Organisation_Unselected;

            headnode.Selected += Organisation_Selected;
            headnode.Header = getTreeViewItemHeader(ou);
            headnode.Uid = ou.getOuPath();
            List<OrganisationUnit> subList = ou.getSubOUList();
            if (subList != null)
            {
                foreach (OrganisationUnit sub in subList)
                {

                    TreeViewItem subNode = getOrganisationTreeNodes(sub);
                    headnode.Items.Add(subNode);
                }
            }
            return headnode;
        }

        /// <summary>
        /// The header is a StackPanel whose first child is the name Label; Organisation_Selected
        /// and Organisation_Unselected depend on that position to recolour it.
        /// </summary>
        private StackPanel getTreeViewItemHeader(OrganisationUnit ou)
        {

            StackPanel ouSp = new StackPanel();

            ouSp.Orientation = Orientation.Horizontal;

            Label orgname = new Label();

            orgname.Content = ou.getOuName();

            orgname.FontFamily = new FontFamily("Segoe UI");
            orgname.FontWeight = FontWeights.SemiBold;
            orgname.FontSize = 16;
            orgname.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#444444");


            ouSp.Children.Add(orgname);

            return ouSp;
        }
        /// <summary>
        /// Restores the grey name colour; because the event bubbles, sender may be an ancestor
        /// item, which is then recoloured too.
        /// </summary>
        private void Organisation_Unselected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvitem = sender as TreeViewItem;

            StackPanel headerPanel = tvitem.Header as StackPanel;


            Label unitNameLabel = headerPanel.Children[0] as Label;


            unitNameLabel.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#444444");

        }
        /// <summary>
        /// Highlights the chosen unit and replaces the users area with a Border holding a
        /// StackPanel of three children: header, separator, and the tile ScrollViewer. The
        /// select-all handlers later swap out that last child. Any exception, such as a missing key
        /// or a null user list, ends in the no-users notice.
        /// </summary>
        private void Organisation_Selected(object sender, RoutedEventArgs e)
        {
            try
            {



                // Reads the tree's selected item rather than sender, so each bubbled run on an
                // ancestor rebuilds the same selected unit.
                TreeViewItem tvitem = (TreeViewItem)ADTree.SelectedItem;
                OUListScroll.ScrollToLeftEnd();
                StackPanel headerPanel = tvitem.Header as StackPanel;



                Label unitNameLabel = headerPanel.Children[0] as Label;

                unitNameLabel.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#3c9ab9");

                StackPanel OUInnerStackPanel = new StackPanel();
                // The label content is the unit name; getStackPanelHeader shortens it again if it
                // has 15 or more characters.
                getStackPanelHeader(unitNameLabel.Content.ToString(), tvitem.Uid, ref OUInnerStackPanel);

                Border mainBorder = new Border();
                mainBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#ebebeb");
                mainBorder.BorderThickness = new Thickness(1);
                Separator sep = new Separator();
                sep.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#ebebeb");
                sep.BorderThickness = new Thickness(1);

                StackPanel mainSP = new StackPanel();
                mainSP.Margin = new Thickness(10, 4, 0, 0);

                ScrollViewer sv = new ScrollViewer();
                sv.Name = "UserImageScroll";
                sv.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                sv.Width = 575;
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.Margin = new Thickness(0, 0, 40, 0);
                WrapPanel outerWrapPanel = new WrapPanel();
                outerWrapPanel.Name = "OuterWrapPanel";
                outerWrapPanel.Margin = new Thickness(0, 0, 0, 0);
                outerWrapPanel.HorizontalAlignment = HorizontalAlignment.Left;
                outerWrapPanel.VerticalAlignment = VerticalAlignment.Top;
                outerWrapPanel.Height = 200;
                outerWrapPanel.Width = 400;


                outerWrapPanel.Children.Clear();
                int count = 0;
                // A null list already makes getStackPanelHeader throw earlier, so in practice that
                // case arrives at the catch below.
                if (orgList[tvitem.Uid].getUserList() != null)
                {
                    count = orgList[tvitem.Uid].getUserList().Count;
                }
                else
                {
                    NotifyNoUsers();

                }
                // Same sizing as the select-all handlers: two tiles per row, 65 per row plus 43,
                // e.g. 4 users give 2*65+43 = 173.
                int rows;
                if (count % 2 == 0)
                    rows = count / 2;
                else
                    rows = (count / 2) + 1;
                outerWrapPanel.Height = rows * 65 + 43;

                // Status 0 draws each tile according to selectedUsers, so picks made in earlier
                // visits to this unit or through Select All still show.
                var innerWrapPanelList = getInnerWrapPanel(orgList[tvitem.Uid].getUserList(), 0);
                outerWrapPanel.Orientation = Orientation.Horizontal;
                WrapPanel checkWrapPanel = new WrapPanel();
                int i = 0;
                foreach (WrapPanel iwp in innerWrapPanelList)
                {
                    outerWrapPanel.Children.Add(iwp);

                    i++;
                    if (i % 2 == 0)
                        outerWrapPanel.Orientation = Orientation.Horizontal;
                    else
                        checkWrapPanel.Orientation = Orientation.Horizontal;

                }

                sv.Content = outerWrapPanel;
                sv.Margin = new Thickness(10, 10, 0, 0);
                mainSP.Margin = new Thickness(0, 5, 0, 0);
                mainSP.Children.Add(OUInnerStackPanel);
                mainSP.Children.Add(sep);
                mainSP.Children.Add(sv);
                mainBorder.Child = mainSP;
                UsersListScroll.Content = mainBorder;
                UsersListScroll.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#fafafa");
            }
            catch (Exception)
            {
                // Covers every failure in the block, so the user sees the no-users notice rather
                // than an unhandled exception.
                NotifyNoUsers();

            }

        }

        /// <summary>
        /// Replaces the users area with a centred Grid holding the info image and a "no users"
        /// message, and resets the background to white. The select-all handlers cannot work on this
        /// content until another unit is selected.
        /// </summary>
        private void NotifyNoUsers()
        {
            String notifyImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\icn_info.png";
            UsersListScroll.Content = null;
            Grid NotifyStackPanel = new Grid();

            NotifyStackPanel.Height = 115;
            NotifyStackPanel.Width = 300;
            NotifyStackPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            NotifyStackPanel.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            Image image = new Image();
            image.Source = new BitmapImage(new Uri(notifyImagePath));
            image.Height = 65;
            image.Width = 65;
            image.HorizontalAlignment = HorizontalAlignment.Center;
            image.VerticalAlignment = VerticalAlignment.Top;
            image.Stretch = Stretch.Fill;

            TextBlock notifyText = new TextBlock();
            notifyText.Height = 50;
            notifyText.Width = 300;
            notifyText.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            notifyText.HorizontalAlignment = HorizontalAlignment.Center;
            notifyText.Text = "There is no users available in the" + Environment.NewLine + "selected organisation";
            notifyText.TextAlignment = TextAlignment.Center;
            notifyText.TextWrapping = TextWrapping.WrapWithOverflow;
            notifyText.FontFamily = new FontFamily("Segoe UI");
            notifyText.FontWeight = FontWeights.SemiBold;
            notifyText.FontSize = 18;
            notifyText.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#5e5f6f");

            NotifyStackPanel.Children.Add(image);
            NotifyStackPanel.Children.Add(notifyText);
            UsersListScroll.Content = NotifyStackPanel;
            UsersListScroll.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("White");

        }

        /// <summary>
        /// Runs on the BackgroundWorker thread and only touches dictionaries and the log file,
        /// never UI elements. It enumerates every user principal in the domain and reads all
        /// properties of the underlying DirectoryEntry. It maps sAMAccountName to the user name,
        /// userPrincipalName to the email, and distinguishedName to a unit path, then fills
        /// orgList, ouList and userList. Exceptions are logged, not rethrown, so the tree is built
        /// from whatever was gathered.
        /// </summary>
        public void getNetworkUsersList()
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getNetworkUsersList()" + Environment.NewLine);
            var nwUserList = new List<WinUser>();
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getNetworkUsersList() DomainName " + domainName.ToString() + Environment.NewLine);
            try
            {

                // Binds to the domain named in the integration request; disposal through using
                // releases the connection when done.
                using (var domainContext = new PrincipalContext(ContextType.Domain, domainName))
                {
                    try
                    {
                        // A UserPrincipal with no properties set is a query-by-example filter
                        // matching all user objects in the context.
                        using (var searcher = new PrincipalSearcher(new UserPrincipal(domainContext)))
                        {
                            foreach (var result in searcher.FindAll())
                            {
                                WinUser winUser = new WinUser();
                                // Defaults: child id "0" is what the tiles show as "Disabled", and
                                // "Ungrouped" remains the unit of accounts whose distinguished
                                // name has no OU part.
                                winUser.setChildId("0");
                                winUser.setOrganisationUnit("Ungrouped");

                                DirectoryEntry de = result.GetUnderlyingObject() as DirectoryEntry;
                                foreach (String prop in de.Properties.PropertyNames)
                                {
                                    String value = String.Empty;
                                    // Multi-valued properties are joined with ";" and the trailing
                                    // separator is dropped, e.g. values "a" and "b" give "a;b". A
                                    // property with no values would leave value empty, so
                                    // Substring(0, -1) would throw and the inner catch would end
                                    // the whole enumeration.
                                    foreach (var definition in de.Properties[prop])
                                    {
                                        value = value + Convert.ToString(definition) + ";";
                                    }
                                    value = value.Substring(0, value.Length - 1);

                                    String propValue = value;
                                    if (prop.Equals("sAMAccountName"))
                                    {
                                        winUser.setUserName(propValue);

                                    }

                                    else if (prop.Equals("userPrincipalName"))
                                    {
                                        winUser.setEmailId(propValue);
                                    }
                                    else if (prop.Equals("distinguishedName"))
                                    {
                                        string unitPath = "";
                                        if (propValue.Contains("OU="))
                                        {
                                            // Drops everything up to and including the first
                                            // "OU=", which removes the leading CN part of the
                                            // distinguished name.
                                            propValue = after(propValue, "OU=");
                                            if (propValue.Contains(","))
                                            {
                                                // Walks the remaining OU components and prepends
                                                // each one, so the outermost unit ends up first. For
                                                // "CN=u,OU=Sales,OU=East,DC=corp,DC=com", the
                                                // remainder is "Sales,OU=East,DC=...". The first
                                                // pass gives "Sales" and then ",OU=Sales"; the
                                                // second pass gives "East,OU=Sales", after which no
                                                // "OU=" is left and the loop stops.
                                                while (true)
                                                {
                                                    unitPath = before(propValue, ",") + unitPath;
                                                    if (propValue.Contains("OU="))
                                                    {
                                                        propValue = after(propValue, "OU=");
                                                        unitPath = ",OU=" + unitPath;
                                                    }
                                                    else
                                                        break;
                                                }
                                                // Escaped characters in unit names are unescaped so
                                                // the path matches the form used as dictionary keys.
                                                if (unitPath.Contains('\\'))
                                                    checkForBackslash(ref unitPath);

                                                // A null return means the unit already existed, so
                                                // the user is attached to the stored instance
                                                // instead.
                                                OrganisationUnit unit = createOUInstance(unitPath);
                                                if (unit != null)
                                                {
                                                    unit.addUser(winUser);
                                                }
                                                else
                                                {
                                                    orgList[unitPath].addUser(winUser);
                                                }

                                                // This path string is the same key used in orgList
                                                // and userList, which is how the select-all handlers
                                                // find this user again.
                                                winUser.setOrganisationUnit(unitPath);

                                            }

                                            else
                                            {
                                                // A remainder with no comma is kept as the unit
                                                // value, but no orgList entry is created for it.
                                                winUser.setOrganisationUnit(propValue);
                                            }


                                        }

                                    }
                                    // This check runs after every property of the account, not
                                    // once per account. The Contains test stops repeat runs from
                                    // adding the same user again. ouList can receive the interim
                                    // "Ungrouped" value as well as the final path, depending on
                                    // the order in which properties are listed.
                                    if (winUser.getUserName() != "")
                                    {
                                        if (!nwUserList.Contains(winUser))
                                            nwUserList.Add(winUser);

                                        if (!ouList.Contains(winUser.getOrganisationUnit()))
                                            ouList.Add(winUser.getOrganisationUnit());
                                    }
                                    else
                                        File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getNetworkUsersList() winusername null " + propValue.ToString() + Environment.NewLine);

                                }

                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getNetworkUsersList() inner ex " + ex.ToString() + Environment.NewLine);

                    }
                    File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getNetworkUsersList() oulist count " + ouList.Count().ToString() + Environment.NewLine);
                    // Every listed user's final unit was added to ouList after its last change, so
                    // the indexer below always finds a list. Units seen only in interim values get
                    // an empty list.
                    if (ouList.Count > 0)
                    {
                        foreach (String ou in ouList)
                        {
                            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getNetworkUsersList() ou " + ou.ToString() + Environment.NewLine);
                            userList[ou] = new List<WinUser>();
                        }
                    }

                    foreach (WinUser winUser in nwUserList)
                    {
                        // The same WinUser objects are also held in the orgList units, so later
                        // changes to them through userList show up in tiles drawn from orgList.
                        userList[winUser.getOrganisationUnit()].Add(winUser);
                    }

                }
            }
            catch (Exception ex)
            {
                File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getNetworkUsersList() outer ex " + ex.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Copies child id and name from the server maps onto every user in userList whose account
        /// name has an entry. Child id "-1" is shown as "Child profile deleted" instead of a name.
        /// Nothing happens when the map is empty, and users without an entry keep child id "0",
        /// which the tiles show as "Disabled".
        /// </summary>
        public void getUserSettingsFromServeruserMaps(Dictionary<String, responseUserMap> serverUserMaps)
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getUserSettingsFromServeruserMaps() count " + serverUserMaps.Count().ToString() + Environment.NewLine);
            
            if (serverUserMaps.Count() > 0)
            {
                // Indexing with ElementAt walks the dictionary by position; the users themselves
                // are not added or removed here.
                for (int i = 0; i < userList.Count(); i++)
                {
                    var kvp = userList.ElementAt(i);
                    foreach (WinUser user in kvp.Value)
                    {
                        if (serverUserMaps.ContainsKey(user.getUserName()))
                        {

                            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " getUserSettingsFromServeruserMaps() childid " + serverUserMaps[user.getUserName()].childId.ToString() + "child name " + serverUserMaps[user.getUserName()].childName.ToString() + serverUserMaps.Count().ToString() + Environment.NewLine);
                            user.setChildId(serverUserMaps[user.getUserName()].childId);

                            if (user.getChildId().Equals("-1"))
                            {
                                user.setChildUser("Child profile deleted");
                            }
                            else
                            {
                                user.setChildUser(serverUserMaps[user.getUserName()].childName);
                            }

                        }
                    }
                }
            }

        }
        private readonly BackgroundWorker initworker = new BackgroundWorker();

        /// <summary>
        /// With initialSelect true, accounts are read from the domain in the background and the
        /// orgList and userlist arguments are ignored. Otherwise those arguments become the page's
        /// data and the tree is built before the constructor returns. The ref parameters are only
        /// read and stored; ri.domain.name must be set.
        /// </summary>
        public SelectUsersNew(ref Dictionary<int, string> childList, ref requestIntegration ri, ref Dictionary<String, responseUserMap> serverUserMaps, bool initialSelect,Dictionary<string, List<WinUser>> userlist, Dictionary<string, OrganisationUnit> orgList)
        {
            // Fields are assigned before InitializeComponent, so they hold the caller's
            // dictionaries from the start.
            this.childList = childList;
            this.serverUserMaps = serverUserMaps;
            rIntegration = ri;
            this.InitializeComponent();
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Selectusers() after initialize" + Environment.NewLine);
            initworker.DoWork += new DoWorkEventHandler(initworker_DoWork);
            initworker.RunWorkerCompleted += initworker_RunWorkerCompleted;
            domainName = ri.domain.name;
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Selectusers() domainname " + domainName.ToString() + Environment.NewLine);
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Selectusers() Initial Select " + initialSelect.ToString() + Environment.NewLine);
            // The wait cursor and loading message stay until initworker_RunWorkerCompleted clears
            // them.
            if (initialSelect)
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                user_loading_message.Visibility = Visibility.Visible;
                user_loading_message.Content = "Loading users... Please wait...";
                // The IsBusy check avoids the InvalidOperationException that RunWorkerAsync raises
                // while the worker is already running.
                if (!initworker.IsBusy)
                    initworker.RunWorkerAsync();
            }
            else
            {
                this.orgList = orgList;
                this.userList = userlist;
            }
            // On the background path the tree is built in initworker_RunWorkerCompleted, because
            // the dictionaries are still empty at this point.
            if(!initialSelect){
            initializeTreeView();
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread; getNetworkUsersList catches its own exceptions, so the
        /// completed event normally arrives without an error.
        /// </summary>
        private void initworker_DoWork(object sender, DoWorkEventArgs e)
        {

            getNetworkUsersList();
        }
        /// <summary>
        /// Raised back on the thread that started the worker, here the UI thread, so it can restore
        /// the cursor, hide the message and build the tree. A failure while building the tree is
        /// logged and leaves the tree area empty.
        /// </summary>
        private void initworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
           
            this.Cursor = System.Windows.Input.Cursors.Arrow;
             user_loading_message.Visibility = Visibility.Hidden;
             try
             {
                 initializeTreeView();
             }
             catch (Exception ex)
             {
                 File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " initworker_RunWorkerCompleted() ex " + ex.ToString() + Environment.NewLine);

             }
           
            
        }
        
        /// <summary>
        /// Builds one tile per user: a round avatar, the account name, the email, a status dot and
        /// the child label. Tiles are returned in list order for the caller to place. With status
        /// 1, every user without an account picture gets the selection overlay. With status 0, the
        /// overlay appears only if the user is in selectedUsers. A null list makes the foreach
        /// throw.
        /// </summary>
        private List<WrapPanel> getInnerWrapPanel(List<WinUser> winUserList, int status)
        {
            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Selectusers() getInnerWrap" + Environment.NewLine);
            List<WrapPanel> userImageList = new List<WrapPanel>();
            // A user's picture is looked up as "<account name>.bmp" in this folder; when it
            // exists, it replaces the drawn avatar.
            String accountPicturesPath = "C:\\ProgramData\\Microsoft\\User Account Pictures\\";
            

            
                int innerCount = 0;

                foreach (WinUser winUser in winUserList)
                {

                    WrapPanel usersSP = new WrapPanel();

                    String imagePath = accountPicturesPath + winUser.getUserName() + ".bmp";
                    Image image = new Image();
                    Image selectImage = new Image();

                    VisualBrush userImageBrush = new VisualBrush();

                    // A found account picture is used on its own, without the selection overlay,
                    // whatever status or selectedUsers say.
                    if (File.Exists(imagePath))
                    {
                        image.Source = new BitmapImage(new Uri(imagePath));
                        userImageBrush.Visual = image;

                    }

                    else
                    {
                        if (status == 1)
                        {
                            imagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\user.bmp";
                            if (File.Exists(imagePath))
                            {
                                image.Source = new BitmapImage(new Uri(imagePath));
                            }

                            imagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\icn_filter_selected2.png";
                            if (File.Exists(imagePath))
                            {
                                selectImage.Source = new BitmapImage(new Uri(imagePath));
                            }
                        }
                        else
                        {
                            if(selectedUsers.ContainsKey(winUser.getUserName()))
                            {
                                imagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\user.bmp";
                                if (File.Exists(imagePath))
                                {
                                    image.Source = new BitmapImage(new Uri(imagePath));
                                }

                                imagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\icn_filter_selected2.png";
                                if (File.Exists(imagePath))
                                {
                                    selectImage.Source = new BitmapImage(new Uri(imagePath));
                                }
                            }

                            else
                            {
                            imagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\user.bmp";
                            if (File.Exists(imagePath))
                            {
                                image.Source = new BitmapImage(new Uri(imagePath));
                            }
                            }

                        }

                        // The Grid layers the overlay image on top of the default avatar; when
                        // there is no selection, selectImage has no source and only the avatar
                        // shows.
                        Grid imageGrid = new Grid();
                        imageGrid.Children.Add(image);
                        imageGrid.Children.Add(selectImage);
                        userImageBrush.Visual = imageGrid;

                    }

                    Ellipse userEllipse = new Ellipse();
                    // FindResource throws if the "UserEllipse" style cannot be found in the
                    // resource lookup chain.
                    Style userStyle = this.FindResource("UserEllipse") as Style;
                    userEllipse.Style = userStyle;

                    userEllipse.Fill = userImageBrush;

                    userEllipse.Margin = new Thickness(0, 0, 0, 0);
                    // imageLeftDown reads this Name to decide whether a click selects or
                    // unselects. It follows status alone, not selectedUsers.
                    if (status == 1)
                        userEllipse.Name = "Selected";
                    else
                        userEllipse.Name = "UnSelected";
                    // Each loop pass declares its own winUser, imagePath and userEllipse, so every
                    // tile's handler refers to its own user and ellipse.
                    userEllipse.PreviewMouseLeftButtonDown += (sender, e) => imageLeftDown(sender, e, winUser, imagePath, ref userEllipse);

                    usersSP.Children.Add(userEllipse);
                    usersSP.Orientation = Orientation.Horizontal;

                    Label username = new Label();



                    // Names over 15 characters show the first 14 plus "..."; the tooltip with the
                    // full name is hidden unless the name was cut.
                    if (winUser.getUserName().Length <= 15)
                        username.Content = winUser.getUserName();

                    else
                        username.Content = winUser.getUserName().Substring(0, 14) + "...";
                    ToolTip userNameTip = new ToolTip();
                    userNameTip.FontSize = 12;
                    userNameTip.SetValue(Control.FontWeightProperty, FontWeights.Regular);
                    userNameTip.Foreground = (Brush)new BrushConverter().ConvertFrom("#FF5E5F6F");
                    userNameTip.Background = (Brush)new BrushConverter().ConvertFrom("#FFFAFAFA");

                    userNameTip.BorderThickness = new Thickness(1);
                    userNameTip.BorderBrush = (Brush)new BrushConverter().ConvertFrom("#FFDBDBDB");
                    userNameTip.Content = winUser.getUserName();
                    userNameTip.VerticalOffset = 0;
                    userNameTip.HorizontalOffset = 10;
                    userNameTip.HorizontalAlignment = HorizontalAlignment.Left;
                    userNameTip.HorizontalContentAlignment = HorizontalAlignment.Left;
                    userNameTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    userNameTip.VerticalAlignment = VerticalAlignment.Top;
                    userNameTip.VerticalContentAlignment = VerticalAlignment.Top;
                    if (winUser.getUserName().Length <= 15)
                        userNameTip.Visibility = Visibility.Hidden;
                    username.ToolTip = userNameTip;
                    username.FontSize = 14;
                    username.SetValue(Control.FontWeightProperty, FontWeights.SemiBold);
                    username.Height = 30;
                    username.HorizontalAlignment = HorizontalAlignment.Left;
                    username.Margin = new Thickness(40, -58, 0, 0);

                    username.VerticalAlignment = VerticalAlignment.Top;
                    username.Width = 150;
                    username.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF5E5F6F");
                    username.HorizontalContentAlignment = HorizontalAlignment.Center;
                    username.VerticalContentAlignment = VerticalAlignment.Center;
                    usersSP.Children.Add(username);

                    usersSP.Orientation = Orientation.Vertical;

                    Label emailId = new Label();

                    emailId.Content = winUser.getEmailId();
                    ToolTip emailToolTip = new ToolTip();
                    emailToolTip.FontSize = 12;
                    emailToolTip.SetValue(Control.FontWeightProperty, FontWeights.Regular);
                    emailToolTip.Foreground = (Brush)new BrushConverter().ConvertFrom("#FF5E5F6F");
                    emailToolTip.Background = (Brush)new BrushConverter().ConvertFrom("#FFFAFAFA");

                    emailToolTip.BorderThickness = new Thickness(1);
                    emailToolTip.BorderBrush = (Brush)new BrushConverter().ConvertFrom("#FFDBDBDB");
                    emailToolTip.Content = winUser.getEmailId();
                    emailToolTip.VerticalOffset = 0;
                    emailToolTip.HorizontalOffset = 10;
                    emailToolTip.HorizontalAlignment = HorizontalAlignment.Left;
                    emailToolTip.HorizontalContentAlignment = HorizontalAlignment.Left;
                    emailToolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    emailToolTip.VerticalAlignment = VerticalAlignment.Top;
                    emailToolTip.VerticalContentAlignment = VerticalAlignment.Top;

                    // Emails over 16 characters show the first 16 plus "...", e.g. a 20-character
                    // address shows as 19. A null email leaves the label empty and skips both
                    // length tests.
                    if (winUser.getEmailId() != null)
                    {
                        if (winUser.getEmailId().Length <= 16)
                            emailId.Content = winUser.getEmailId();

                        else
                            emailId.Content = winUser.getEmailId().Substring(0, 16) + "...";
                        if (winUser.getEmailId().Length <= 16)
                            emailToolTip.Visibility = System.Windows.Visibility.Hidden;
                    }
                    emailId.ToolTip = emailToolTip;
                    emailId.FontSize = 13;
                    emailId.SetValue(Control.FontWeightProperty, FontWeights.Regular);
                    emailId.Height = 30;
                    emailId.HorizontalAlignment = HorizontalAlignment.Left;
                    emailId.Margin = new Thickness(40, -40, 0, 0);
                    emailId.VerticalAlignment = VerticalAlignment.Top;
                    emailId.Width = 150;
                    emailId.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFBBBBBB");
                    emailId.HorizontalContentAlignment = HorizontalAlignment.Center;
                    emailId.VerticalContentAlignment = VerticalAlignment.Center;
                    usersSP.Children.Add(emailId);

                    usersSP.Orientation = Orientation.Vertical;

                    String circleImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\active.ico";
                    ImageBrush fill = new ImageBrush();
                    fill.ImageSource = new BitmapImage(new Uri(circleImagePath));
                    var circle = new Ellipse();

                    // Set the Ellipse's width and height so we can see it.
                    circle.Width = 18;
                    circle.Height = 18;

                    // Set the Ellipse's Fill to the ImageBrush.
                    circle.Fill = fill;
                    circle.HorizontalAlignment = HorizontalAlignment.Left;

                    circle.Margin = new Thickness(50, -15, 0, 0);

                    // The green dot appears only for users with a real child mapping; "0" means
                    // unmapped and "-1" means the child profile was deleted.
                    if (winUser.getChildId().Equals("0") || winUser.getChildId().Equals("-1"))
                        circle.Visibility = System.Windows.Visibility.Hidden;


                    usersSP.Children.Add(circle);

                    usersSP.Orientation = Orientation.Vertical;


                    Label activeLabel = new Label();



                    // Mapped users show the child name, or "Child profile deleted" for "-1". Up to
                    // 12 characters show in full; longer names show the first 10 plus "...", and
                    // only then is the full-text tooltip made visible.
                    if (winUser.getChildId() != "0")
                    {

                        if (winUser.getChildUser().Length <= 12)
                            activeLabel.Content = winUser.getChildUser();

                        else
                            activeLabel.Content = winUser.getChildUser().Substring(0, 10) + "...";
                        ToolTip childUserToolTip = new ToolTip();
                        childUserToolTip.FontSize = 12;
                        childUserToolTip.SetValue(Control.FontWeightProperty, FontWeights.Regular);
                        childUserToolTip.Foreground = (Brush)new BrushConverter().ConvertFrom("#FF00AE8D");
                        childUserToolTip.Background = (Brush)new BrushConverter().ConvertFrom("#FFFAFAFA");

                        childUserToolTip.BorderThickness = new Thickness(1);
                        childUserToolTip.BorderBrush = (Brush)new BrushConverter().ConvertFrom("#FFDBDBDB");
                        childUserToolTip.Content = winUser.getChildUser();
                        childUserToolTip.VerticalOffset = 0;
                        childUserToolTip.HorizontalOffset = 10;
                        childUserToolTip.HorizontalAlignment = HorizontalAlignment.Left;
                        childUserToolTip.HorizontalContentAlignment = HorizontalAlignment.Left;
                        childUserToolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                        childUserToolTip.VerticalAlignment = VerticalAlignment.Top;
                        childUserToolTip.VerticalContentAlignment = VerticalAlignment.Top;
                        if (winUser.getChildUser().Length <= 12)
                            childUserToolTip.Visibility = System.Windows.Visibility.Hidden;
                        else
                            childUserToolTip.Visibility = System.Windows.Visibility.Visible;
                        activeLabel.ToolTip = childUserToolTip;
                    }
                    else
                        activeLabel.Content = "Disabled";
                    activeLabel.FontSize = 14;
                    activeLabel.SetValue(Control.FontWeightProperty, FontWeights.Regular);
                    activeLabel.Height = 28;
                    activeLabel.HorizontalAlignment = HorizontalAlignment.Left;
                    activeLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
                    activeLabel.Margin = new Thickness(50, -24, 0, 0);
                    activeLabel.VerticalAlignment = VerticalAlignment.Top;
                    activeLabel.Width = 120;
                    // Red text marks a deleted child profile, and green is used for every other
                    // case, including "Disabled".
                    if (winUser.getChildId().Equals("-1"))
                        activeLabel.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFF47A7A");
                    else
                        activeLabel.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF00A783");
                    activeLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                    activeLabel.VerticalContentAlignment = VerticalAlignment.Center;
                    usersSP.Children.Add(activeLabel);
                    innerCount = innerCount + 1;
                   
                    userImageList.Add(usersSP);
                }


            File.AppendAllText("NetworkClientLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Selectusers() end of inner wrap" + Environment.NewLine);
            return userImageList;
        }

        /// <summary>
        /// Toggles one tile between selected and unselected according to the ellipse's Name,
        /// redraws its fill, and updates selectedUsers and the button. Both branches draw the
        /// default avatar, so an account picture shown earlier is replaced after the first click.
        /// userEllipse refers to the tile's own ellipse variable, so the new fill and Name apply to
        /// the clicked tile.
        /// </summary>
        private void imageLeftDown(object sender, MouseButtonEventArgs e, WinUser winUser, String imagePath, ref Ellipse userEllipse)
        {
            Image image = new Image();
            Image selectImage = new Image();

            if (userEllipse.Name == "UnSelected")
            {
                imagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\user.bmp";
                if (File.Exists(imagePath))
                {
                    image.Source = new BitmapImage(new Uri(imagePath));
                }
                imagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\icn_filter_selected2.png";
                if (File.Exists(imagePath))
                {
                    selectImage.Source = new BitmapImage(new Uri(imagePath));
                }
                Grid imageGrid = new Grid();
                imageGrid.Children.Add(image);
                imageGrid.Children.Add(selectImage);
                VisualBrush changeImageBrush = new VisualBrush();
                changeImageBrush.Visual = imageGrid;
                userEllipse.Fill = changeImageBrush;

                userEllipse.Name = "Selected";
                // The ContainsKey guard avoids the ArgumentException that Add throws on a
                // duplicate key, which happens when the user was already chosen through Select
                // All.
                if(!selectedUsers.ContainsKey(winUser.getUserName()))
                    selectedUsers.Add(winUser.getUserName(), winUser);
                if (selectedUsers.Count >0)
                    changeMapToValtedor(true);

            }

            else
            {
                imagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\user.bmp";
                if (File.Exists(imagePath))
                {
                    image.Source = new BitmapImage(new Uri(imagePath));
                }
                VisualBrush changeImageBrush = new VisualBrush();
                changeImageBrush.Visual = image;
                userEllipse.Fill = changeImageBrush;
                userEllipse.Name = "UnSelected";
                if (selectedUsers.ContainsKey(winUser.getUserName()))
                    selectedUsers.Remove(winUser.getUserName());
                // The button is disabled only when this was the last selected user across all
                // units.
                if(!(selectedUsers.Count >0))
                    changeMapToValtedor(false);
            }

        }

        /// <summary>
        /// Only reachable while selectedUsers is non-empty, since the button is disabled otherwise.
        /// Passes the current selection, its size and the shared dictionaries to ChangeWebFilter.
        /// NavigationService is null unless the page is hosted in a navigation container.
        /// </summary>
        private void MapToValtedorButton_Click(object sender, RoutedEventArgs e)
        {

            int count = selectedUsers.Count;

            NavigationService.Navigate(new ChangeWebFilter(ref serverUserMaps, selectedUsers, count, childList, rIntegration,userList,orgList));

        }

    }
}
