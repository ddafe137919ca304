/*
 * Shows devices from a list string as up to five radio-button slots and sends an
 * AuthenticationCommand with the stored user name and password, then navigates to SelectUser.xaml
 * on success. The constructor parses the list into deviceTypeList, keyed by UUID, and fills the
 * first five slots. load_more_devices pages through the same dictionary five at a time, using
 * currentDeviceIndex as the shared cursor. replace_device sends the checked slot's UUID with
 * Command 2, or Command 1 when nothing is checked; new_device always sends Command 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace TelroTor
{
    public partial class ReplaceDevice : System.Windows.Controls.Page
    {
        /// <summary>
        /// Returns the text before the first pos. A missing pos and a pos at index 0 both give an
        /// empty string, so an entry that starts with the separator reads as empty. Example:
        /// before("d1,Phone", ",") gives "d1".
        /// </summary>
        public String before(String input, String pos)
        {
            int currentPos = input.IndexOf(pos);
            if (currentPos == -1 || currentPos == 0)
                return "";
            else
                return input.Substring(0, currentPos);
        }

        /// <summary>
        /// Returns the text after the first pos, with the same empty result when pos is missing or
        /// at index 0; after("d1,Phone,Mobile", ",") gives "Phone,Mobile". Because a missing
        /// separator gives an empty string, passing the last list entry here ends the parse loop.
        /// </summary>
        public String after(String input, String pos)
        {
            int currentPos = input.IndexOf(pos);
            if (currentPos == -1 || currentPos == 0)
                return "";
            else
                return input.Substring(currentPos + pos.Length);
        }
        /// <summary>
        /// One parsed device: the three comma-separated parts of a list entry, in the order UUID,
        /// name, type.
        /// </summary>
        public struct Device
        {
            public String UUID;
            public String name;
            public String type;
        }
        private String deviceList;
        private String userName;
        private String password;
        /// <summary>
        /// Parsed devices keyed by UUID. Both slot-filling loops walk it in the same enumeration
        /// order, and nothing is added to it after the constructor.
        /// </summary>
        private Dictionary<String, Device> deviceTypeList = new Dictionary<string, Device>();
        int deviceCount;
        int deviceIndex;

        /// <summary>
        /// Leaves the device list and credentials null and fills no slots.
        /// </summary>
        public ReplaceDevice()
        {
            InitializeComponent();
        }
        public ReplaceDevice(String deviceList, String userName, String password)
        {
            this.deviceList     = deviceList;       
            this.userName       = userName;
            this.password       = password;

            InitializeComponent();
            String nameList = deviceList;
            String name;
            Device device;
            Int32 deviceIndex = 0;

            // Expects entries of the form uuid,name,type, each closed by a semicolon. Trace for
            // "d1,Phone,Mobile;": name is "d1,Phone,Mobile", UUID "d1", then name becomes
            // "Phone,Mobile", device.name "Phone", type "Mobile", and nameList becomes empty,
            // which ends the loop. A final entry without a closing semicolon is added as an
            // all-empty device under an empty UUID key.
            while (nameList.Length != 0)
            {
                name            = before(nameList, ";");
                device.UUID     = before(name,",");
                name            = after(name,",");
                device.name     = before(name,",");
                name            = after(name,",");
                device.type     = name;
                nameList        = after(nameList, ";");
                deviceIndex++;
                // Dictionary.Add throws on a repeated UUID, so every UUID in the list must be
                // distinct for the page to be built.
                deviceTypeList.Add(device.UUID, device);
            }
            // The button appears when there are more devices than the 5 slots filled below.
            if (deviceTypeList.Count() > 5)
                loadMoreDevicesButton.Visibility = Visibility.Visible;
                        
            // Fills slots 1 to 5 in order, with currentDeviceIndex (0 on a new page) acting as
            // both slot selector and cursor. On exit it holds the number of devices shown, at most
            // 5, and load_more_devices starts from there.
            foreach (KeyValuePair<string, Device> entry in deviceTypeList)
            {
                if (currentDeviceIndex % 5 == 0)
                {
                    deviceRadioButton1.Content         = entry.Value.name;
                    deviceRadioButton1.Tag             = entry.Value.UUID;
                    deviceRadioButton1.Visibility      = Visibility.Visible;
                    deviceTypeLabel1.Content               = entry.Value.type;
                    deviceTypeLabel1.Visibility            = Visibility.Visible;
                }
                else if (currentDeviceIndex % 5 == 1)
                {
                    deviceRadioButton2.Content         = entry.Value.name;
                    deviceRadioButton2.Tag             = entry.Value.UUID;
                    deviceRadioButton2.Visibility      = Visibility.Visible;
                    deviceTypeLabel2.Content               = entry.Value.type;
                    deviceTypeLabel2.Visibility            = Visibility.Visible;
                }
                else if (currentDeviceIndex % 5 == 2)
                {
                    deviceRadioButton3.Content         = entry.Value.name;
                    deviceRadioButton3.Tag             = entry.Value.UUID;
                    deviceRadioButton3.Visibility      = Visibility.Visible;
                    deviceTypeLabel3.Content               = entry.Value.type;
                    deviceTypeLabel3.Visibility            = Visibility.Visible;
                }
                else if (currentDeviceIndex % 5 == 3)
                {
                    deviceRadioButton4.Content         = entry.Value.name;
                    deviceRadioButton4.Tag             = entry.Value.UUID;
                    deviceRadioButton4.Visibility      = Visibility.Visible;
                    deviceTypeLabel4.Content               = entry.Value.type;
                    deviceTypeLabel4.Visibility            = Visibility.Visible;
                }
                else if (currentDeviceIndex % 5 == 4)
                {
                    deviceRadioButton5.Content         = entry.Value.name;
                    deviceRadioButton5.Tag             = entry.Value.UUID;
                    deviceRadioButton5.Visibility      = Visibility.Visible;
                    deviceTypeLabel5.Content               = entry.Value.type;
                    deviceTypeLabel5.Visibility            = Visibility.Visible;
                }
                currentDeviceIndex++;
                if (currentDeviceIndex == 5)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Paging cursor shared by the constructor and load_more_devices: the position in
        /// deviceTypeList of the next device to show.
        /// </summary>
        public Int32 currentDeviceIndex;
        /// <summary>
        /// Skips the entries already shown, then writes the following ones into slot
        /// currentDeviceIndex % 5. Example with 12 devices: after the constructor the cursor is 5.
        /// One click shows devices 5 to 9 and stops at 10 (pageStart + 5). The next click shows 10
        /// and 11, reaches the end at 12 and resets the cursor to 0, so a further click starts
        /// again from the first page.
        /// </summary>
        private void load_more_devices(object sender, RoutedEventArgs e)
        {
            Int32 count = 0;
            Int32 pageStart = currentDeviceIndex;
            foreach (KeyValuePair<string, Device> entry in deviceTypeList)
            {
                if (count < currentDeviceIndex)
                {
                    count++;
                    continue;
                }
                // Visibility is not set here. The button only appears when there are more than
                // five devices, and in that case the constructor has already made all five slots
                // visible.
                if (currentDeviceIndex % 5 == 0)
                {
                    deviceRadioButton1.Content    = entry.Value.name;
                    deviceRadioButton1.Tag        = entry.Value.UUID;
                    deviceTypeLabel1.Content          = entry.Value.type;
                }
                else if (currentDeviceIndex % 5 == 1)
                {
                    deviceRadioButton2.Content    = entry.Value.name;
                    deviceRadioButton2.Tag        = entry.Value.UUID;
                    deviceTypeLabel2.Content          = entry.Value.type;
                }
                else if (currentDeviceIndex % 5 == 2)
                {
                    deviceRadioButton3.Content    = entry.Value.name;
                    deviceRadioButton3.Tag        = entry.Value.UUID;
                    deviceTypeLabel3.Content          = entry.Value.type;
                }
                else if (currentDeviceIndex % 5 == 3)
                {
                    deviceRadioButton4.Content    = entry.Value.name;
                    deviceRadioButton4.Tag        = entry.Value.UUID;
                    deviceTypeLabel4.Content          = entry.Value.type;
                }
                else if (currentDeviceIndex % 5 == 4)
                {
                    deviceRadioButton5.Content    = entry.Value.name;
                    deviceRadioButton5.Tag        = entry.Value.UUID;
                    deviceTypeLabel5.Content          = entry.Value.type;
                }
                currentDeviceIndex++;
                
                if (currentDeviceIndex >= deviceTypeList.Count)
                {
                    currentDeviceIndex = 0;
                    break;
                }
                if (currentDeviceIndex >= pageStart + 5)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Maps the checked radio button back to the UUID of the device shown in it.
        /// </summary>
        private void replace_device(object sender, RoutedEventArgs e)
        {
            String device_name_uuid="";
            if (deviceRadioButton1.IsChecked.Value)
            {
                device_name_uuid = deviceRadioButton1.Tag.ToString();
            }
            else if (deviceRadioButton2.IsChecked.Value)
            {
                device_name_uuid = deviceRadioButton2.Tag.ToString();
            }
            else if (deviceRadioButton3.IsChecked.Value)
            {
                device_name_uuid = deviceRadioButton3.Tag.ToString();
            }
            else if (deviceRadioButton4.IsChecked.Value)
            {
                device_name_uuid = deviceRadioButton4.Tag.ToString();
            }
            else if (deviceRadioButton5.IsChecked.Value)
            {
                device_name_uuid = deviceRadioButton5.Tag.ToString();
            }  

            // The credentials are the ones given to the constructor. The UUID comes from the
            // checked slot's Tag, which both paging loops keep in step with the slot's label.
            AuthenticationCommand authenticationCommand     = new AuthenticationCommand();            
            authenticationCommand.setArgument("UserName", userName);
            authenticationCommand.setArgument("Password", password);
            // When no device is checked, this falls back to Command "1" with no S3. A checked one sends
            // Command "2" with that UUID in S3.
            if (device_name_uuid.Equals(""))
                authenticationCommand.setArgument("Command", "1");
            else
            {
                authenticationCommand.setArgument("S3", device_name_uuid);
                authenticationCommand.setArgument("Command", "2");
            }
            
            // Any status other than COMMAND_SUCCESS leaves the page as it is, with no message.
            CommandResponse response                        = authenticationCommand.execute();
            if (response.getStatus() == (int)ResponseStatus.COMMAND_SUCCESS)
            {
                NavigationService.Navigate(new Uri("SelectUser.xaml", UriKind.Relative));
            }
        }
        /// <summary>
        /// Sends Command "1" with S3 set explicitly to an empty string, whereas the no-selection
        /// path in replace_device leaves S3 unset. Success navigates the same way.
        /// </summary>
        private void new_device(object sender, RoutedEventArgs e)
        {
            AuthenticationCommand authenticationCommand     = new AuthenticationCommand();            
            authenticationCommand.setArgument("UserName", userName);
            authenticationCommand.setArgument("Password", password);
            authenticationCommand.setArgument("Command", "1");
            authenticationCommand.setArgument("S3", "");
            
            CommandResponse response                        = authenticationCommand.execute();
            if (response.getStatus() == (int)ResponseStatus.COMMAND_SUCCESS)
            {
                NavigationService.Navigate(new Uri("SelectUser.xaml", UriKind.Relative));
            }
        }
    }
}
