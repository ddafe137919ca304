/*
 * A mutable record for one Windows account and the child profile assigned to it, with private
 * fields reached only through get/set methods and the copy constructor. Pages share instances by
 * reference, so a setter call on one page is seen by every page holding that object.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    public class WinUser
    {
        private string userName;
        private string userSid;
        private string userType;
        private string childUser;
        /// <summary>
        /// Holds a child UUID, or "0" when the account has no child, as written by
        /// DeviceSetup.getChildList and ConfirmChangeWebFilter.
        /// </summary>
        private string childId;
        /// <summary>
        /// The position in the user list, renumbered from 0 by getChildList.
        /// </summary>
        private int index;
        private string imagePath;
        private bool appBlockerStatus;

        public string getUserName()
        {
            return userName;
        }
        public string getUserSid()
        {
            return userSid;
        }
        public string getUserType()
        {
            return userType;
        }
        public string getChildUser()
        {
            return childUser;
        }
        public string getChildId()
        {
            return childId;
        }
        public int getIndex()
        {
            return index;
        }
        public string getImagePath()
        {
            return imagePath;
        }
        public bool getAppBlockerStatus()
        {
            return appBlockerStatus;
        }
        public void setUserName(string uName)
        {
            userName = uName;
        }
       public void setUserSid(string uSid)
        {
            userSid = uSid;
        }
        public void setUserType(string uType)
        {
            userType = uType;
        }
        public void setChildUser(string cUser)
        {
            childUser = cUser;
        }
        public void setChildId(string cid)
        {
            childId = cid;
        }
        public void setIndex(int i)
        {
            index = i;
        }
        public void setImagePath(string path)
        {
            imagePath = path;
        }
        public void setAppBlockerStatus(bool status)
        {
            appBlockerStatus = status;
        }

        public WinUser()
        {

        }
        /// <summary>
        /// Copies all eight fields into a separate object, so setters on the copy leave the source
        /// alone; the strings are shared references but cannot be changed in place.
        /// </summary>
        public WinUser(WinUser wUser)
        {
            userName = wUser.userName;
            userSid = wUser.userSid;
            userType = wUser.userType;
            childUser = wUser.childUser;
            childId = wUser.childId;
            index = wUser.index;
            imagePath = wUser.imagePath;
            appBlockerStatus = wUser.appBlockerStatus;
        }
    }
}
