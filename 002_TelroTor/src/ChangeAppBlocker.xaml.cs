/*
 * Lists installed programs read from the registry's Uninstall key as checkable tree items for one
 * user, checks those the service reports as blocked, and on save sends either a block list or a
 * clear request. The static exeList, filled by getInstalledSoftwares, is the shared state: each
 * entry is "DisplayName ; InstallLocation", or a bare path added by browsing. save_Click relies on
 * tree item i matching exeList entry i. Checked entries with a location are expanded by
 * ProcessDirectory into every .exe below that folder and sent as one comma-joined BlackList. With
 * nothing checked, AllowList "Clear" is sent instead, and on success the user's app-blocker status
 * follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Win32;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for ChangeAppBlocker.xaml
    /// </summary>
    public partial class ChangeAppBlocker : Page
    {
        /// <summary>
        /// Static, so every page instance shares one list; getInstalledSoftwares clears and refills
        /// it on each construction, and browse_Click appends to it.
        /// </summary>
        private static List<string> exeList=new List<string>();
        private WinUser winUser;
        private List<WinUser> winUserList;
        /// <summary>
        /// Returns the text before the first match of pos, or "" when pos is absent or at index 0;
        /// before("a ; b", " ;") finds index 1 and gives "a".
        /// </summary>
        public string before(string input, string pos) {
            int index = input.IndexOf(pos);
            if (index == -1 || index == 0) return "";
            return input.Substring(0, index);
        }

        /// <summary>
        /// Returns the text after the first match of pos, or "" when pos is absent or at index 0;
        /// after("Foo ; C:\App", "; ") finds index 4 and returns from index 6, giving "C:\App".
        /// </summary>
        public string after(string input, string pos) {
            int index = input.IndexOf(pos);
            if (index == -1 || index == 0) return "";
            return input.Substring(index + pos.Length);
        }

        /// <summary>
        /// Walks the tree depth first, adding each *.exe path in a folder before descending into
        /// its subfolders; a folder that throws while being read is skipped with everything below
        /// it, while paths already added stay in eList.
        /// </summary>
        public static void ProcessDirectory(string targetDirectory,ref List<string> eList) {
            try {
                string[] fileEntries = Directory.GetFiles(targetDirectory,"*.exe");
                foreach(string fileName in fileEntries) {
                    eList.Add(fileName);
                }
                
                string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);
                foreach(string subdirectory in subdirectoryEntries)
                    ProcessDirectory(subdirectory,ref eList);
            }catch(Exception e) {

            }
        }

        private string imagePath;
        private Dictionary<int, string> childList = new Dictionary<int, string>();
        /// <summary>
        /// InitializeComponent must run first so backImage, UserNameLabel and AppTreeView exist;
        /// exeList is then refilled before the tree is built from it.
        /// </summary>
        public ChangeAppBlocker(List<WinUser> wUserList,WinUser winUser, string imagePath,Dictionary<int,string> childList) {
            this.winUser = winUser;
            this.imagePath = imagePath;
            this.winUserList = wUserList;
            this.childList = childList;
            InitializeComponent();
            ImageBrush backImageBrush = new ImageBrush();
            String backImagePath = AppDomain.CurrentDomain.BaseDirectory + @"Images\ic_back.png";
            backImageBrush.ImageSource = new BitmapImage(new Uri(backImagePath));
            backImage.Fill = backImageBrush;

            UserNameLabel.Content = this.winUser.getUserName();

            getInstalledSoftwares();

            GetBlockedExeListCommand blockedExeListCmd = new GetBlockedExeListCommand();
            blockedExeListCmd.setArgument("User",winUser.getUserName());
            CommandResponse blockedExeListResponse = blockedExeListCmd.execute();
            // On a failed query the constructor returns early and leaves AppTreeView unfilled by
            // this code.
            if(blockedExeListResponse.getStatus() != (int)ResponseStatus.COMMAND_SUCCESS) return;

            string allowList = blockedExeListResponse.getArgumentForIndex("BlockedExeList");

            // "NIL" stands for no blocked list, so every item is shown without a check mark.
            if(!allowList.Equals("NIL")) {

                // Slashes become backslashes so the service's paths can be matched against
                // registry install locations; Contains is a substring test, so an entry is checked
                // when its location appears anywhere in the list.
                string allowedList=allowList.Replace("/","\\");
                
                try {
                    AppTreeView.Items.Clear();
                    for(int i=0;i<exeList.Count;i++) {
                        String temp=exeList.ElementAt(i);
                        // For "Foo ; C:\Foo" the separator is at 4, so exePath is taken from index
                        // 6 ("C:\Foo") and the name is the first 3 characters ("Foo"), dropping
                        // the space before ';'.
                        int pos=temp.IndexOf(';');

                        string exePath=temp.Substring(pos+2,temp.Length-pos-2);

                        temp=temp.Substring(0,pos-1);
                        if(allowedList.Contains(exePath)) {
                            // The checked item shows the program name, and its child item shows
                            // the install path.
                            TreeViewItem fileTreeViewItem=new TreeViewItem{Header=new CheckBox{Content=temp,IsChecked=true}};
                            fileTreeViewItem.Items.Add(new TreeViewItem{Header=exePath});
                            AppTreeView.Items.Add(fileTreeViewItem);

                        }
                        else {
                            TreeViewItem fileTreeViewItem=new TreeViewItem{Header=new CheckBox{Content=temp,IsChecked=false}};
                            fileTreeViewItem.Items.Add(new TreeViewItem{Header=exePath});
                            AppTreeView.Items.Add(fileTreeViewItem);

                        }
                    }
                }catch(Exception e) {

                }
            }
            else {
                try {
                    AppTreeView.Items.Clear();
                    for(int i=0;i<exeList.Count;i++) {
                        String temp=exeList.ElementAt(i);
                        int pos=temp.IndexOf(';');

                        string exePath=temp.Substring(pos+2,temp.Length-pos-2);

                        temp=temp.Substring(0,pos-1);
                            TreeViewItem fileTreeViewItem=new TreeViewItem{Header=new CheckBox{Content=temp}};
                            fileTreeViewItem.Items.Add(new TreeViewItem{Header=exePath});
                            AppTreeView.Items.Add(fileTreeViewItem);

                        
                    }
                }catch(Exception e) {

                }
            }

        }

        /// <summary>
        /// Keeps only Uninstall subkeys that have a DisplayName and a non-empty InstallLocation. A
        /// missing InstallLocation makes the Equals call throw, and the catch skips that subkey.
        /// </summary>
        public static void getInstalledSoftwares() {
            string target = null;
            exeList.Clear();
            const string subdir = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            using(var masterKey = Registry.LocalMachine.OpenSubKey(subdir)) {
                foreach(var skName in masterKey.GetSubKeyNames()) {
                    using(var subkey = masterKey.OpenSubKey(skName)) {
                        try {
                            if(subkey.GetValue("DisplayName") != null) {
                                String pathForDisplay = (String)subkey.GetValue("InstallLocation");
                                if(!pathForDisplay.Equals(""))
                                {
                                // target starts as null, so += yields just "DisplayName ;
                                // InstallLocation"; resetting it to null afterwards keeps one
                                // entry from running into the next.
                                target += subkey.GetValue("DisplayName")+" ; "+pathForDisplay;
                                    // Entries whose text contains "DefaultTab" are left out of the
                                    // list.
                                    if(!target.Contains("DefaultTab"))
                                        exeList.Add(target);
                                target=null;
                                }
                            }
                        }catch(Exception e) {

                        }
                    }
                }
            }
        }



        private void back_left_button_click(object sender, MouseButtonEventArgs e) {
        }

        private void back_right_button_click(object sender, MouseButtonEventArgs e) {
        }

        /// <summary>
        /// Each tree item is paired with exeList by position, so the tree must have been built from
        /// exeList in order.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e) {
            BlockExeCommand blockExeCommand=null;
            AllowExeCommand allowExeCommand=null;
            CommandResponse blockAppCommandResponse=null;

            List<string> allowThisDir = new List<string>();
            for(int i=0;i<AppTreeView.Items.Count;i++) {
                TreeViewItem t=(TreeViewItem)AppTreeView.Items.GetItemAt(i);
                // The check state is read from the CheckBox's string form, which includes
                // "IsChecked:True" when it is ticked.
                bool isChecked=t.Header.ToString().Contains("IsChecked:True");
                if(isChecked) {
                    string temp=exeList.ElementAt(i);
                    // A registry entry yields its install folder, which is scanned for
                    // executables; a browsed bare path has no "; ", so after returns "" and the
                    // path itself is added.
                    temp=after(temp,"; ");
                    if(!temp.Equals(""))
                        ProcessDirectory(temp,ref allowThisDir);
                    else
                        allowThisDir.Add(exeList.ElementAt(i));
                }
            }

            string blackList="";
            if(allowThisDir.Count>0) {
                for(int i=0;i<allowThisDir.Count;i++)
                    blackList=blackList+allowThisDir.ElementAt(i)+",";
                // Drops the trailing comma, so "a.exe,b.exe," becomes "a.exe,b.exe".
                blackList=blackList.Substring(0,blackList.Length-1);
                blockExeCommand=new BlockExeCommand();
                blockExeCommand.setArgument("User",winUser.getUserName());
                blockExeCommand.setArgument("UserSid",winUser.getUserSid());
                blockExeCommand.setArgument("BlackList",blackList);

                blockAppCommandResponse=blockExeCommand.execute();
                if(blockAppCommandResponse.getStatus() == (int)ResponseStatus.COMMAND_SUCCESS) {
                    // The user's status changes only when the service reports success; on any
                    // other status it keeps its previous value.
                    winUser.setAppBlockerStatus(true);
                }
            }
            else {
                // With nothing checked, a single "Clear" request is sent instead of an empty block
                // list.
                allowExeCommand=new AllowExeCommand();
                allowExeCommand.setArgument("User",winUser.getUserName());
                allowExeCommand.setArgument("UserSid",winUser.getUserSid());
                allowExeCommand.setArgument("AllowList","Clear");

                blockAppCommandResponse=allowExeCommand.execute();
                if(blockAppCommandResponse.getStatus() == (int)ResponseStatus.COMMAND_SUCCESS) {
                    winUser.setAppBlockerStatus(false);
                }
            }

        }

        private void cancel_Click(object sender, RoutedEventArgs e) {
            
        }

        /// <summary>
        /// The new tree item and the exeList entry are both appended at the end, which keeps
        /// save_Click's index pairing in line; the chosen file starts checked.
        /// </summary>
        private void browse_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".exe";
            openFileDialog.Filter = "Exe Files (.exe)|*.exe";
            var result = openFileDialog.ShowDialog();
            if (result == true) {
                string filename = openFileDialog.FileName;
                TreeViewItem fileTreeViewItem=new TreeViewItem{Header=new CheckBox{Content=filename,IsChecked=true}};
                AppTreeView.Items.Add(fileTreeViewItem);
                exeList.Add(filename);
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from exeList with every item checked; a bare browsed path has no
        /// ';' and is shown as is, with no child item.
        /// </summary>
        private void checkall_clicked(object sender, RoutedEventArgs e) {
            try {
                AppTreeView.Items.Clear();
                for(int i=0;i<exeList.Count;i++) {
                    String temp=exeList.ElementAt(i);
                    int pos=temp.IndexOf(';');
                    if(pos==-1) {
                        // A browsed file is kept as its bare path, with no name and separator.
                        AppTreeView.Items.Add(new TreeViewItem{Header=new CheckBox{Content=temp,IsChecked=true}});
                        continue;
                    }

                    string exePath=temp.Substring(pos+2,temp.Length-pos-2);

                    temp=temp.Substring(0,pos-1);
                    TreeViewItem fileTreeViewItem=new TreeViewItem{Header=new CheckBox{Content=temp,IsChecked=true}};
                    fileTreeViewItem.Items.Add(new TreeViewItem{Header=exePath});
                    AppTreeView.Items.Add(fileTreeViewItem);
                }
            }catch(Exception ex) {

            }
        }

        /// <summary>
        /// Same rebuild as checkall_clicked, but with every item unchecked.
        /// </summary>
        private void uncheckall_clicked(object sender, RoutedEventArgs e) {
            try {
                AppTreeView.Items.Clear();
                for(int i=0;i<exeList.Count;i++) {
                    String temp=exeList.ElementAt(i);
                    int pos=temp.IndexOf(';');
                    if(pos==-1) {
                        // A browsed file is kept as its bare path, with no name and separator.
                        AppTreeView.Items.Add(new TreeViewItem{Header=new CheckBox{Content=temp,IsChecked=false}});
                        continue;
                    }

                    string exePath=temp.Substring(pos+2,temp.Length-pos-2);

                    temp=temp.Substring(0,pos-1);
                    TreeViewItem fileTreeViewItem=new TreeViewItem{Header=new CheckBox{Content=temp,IsChecked=false}};
                    fileTreeViewItem.Items.Add(new TreeViewItem{Header=exePath});
                    AppTreeView.Items.Add(fileTreeViewItem);
                }
            }catch(Exception ex) {

            }
        }
    }
}
