/*
 * Holds one user's details as private fields, each read and written only through a matching
 * get/set method pair; no method validates or derives anything, so a value reads back exactly as
 * it was last set.
 */
using System;

namespace DalmeNex
{
    public class WinUser
    {
        String userName = null;
        String userSid = null;
        String userType = null;
        String childUser = null;
        String childId = null;
        /// <summary>
        /// Not initialised explicitly, so it reads as 0 until setIndex is called; the strings start
        /// as null and the blocker status starts as false.
        /// </summary>
        int index;
        String imagePath = null;
        bool appBlockerStatus = false;
        String organisationUnit = null;
        String emailId = null;

        public String getUserName() { return userName; }
        public String getUserSid() { return userSid; }
        public String getUserType() { return userType; }
        public String getChildUser() { return childUser; }
        public String getChildId() { return childId; }
        public int getIndex() { return index; }
        public String getImagePath() { return imagePath; }
        public bool getAppBlockerStatus() { return appBlockerStatus; }
        public String getOrganisationUnit() { return organisationUnit; }
        public String getEmailId() { return emailId; }

        /// <summary>
        /// Setters accept null or empty strings without any check and replace the stored value
        /// outright.
        /// </summary>
        public void setUserName(String uName) { this.userName = uName; }
        public void setUserSid(String uSid) { this.userSid = uSid; }
        public void setUserType(String uType) { this.userType = uType; }
        public void setChildUser(String cUser) { this.childUser = cUser; }
        public void setChildId(String cid) { this.childId = cid; }
        public void setIndex(int i) { this.index = i; }
        public void setImagePath(String path) { this.imagePath = path; }
        public void setAppBlockerStatus(bool status) { this.appBlockerStatus = status; }
        public void setOrganisationUnit(String ou) { this.organisationUnit = ou; }
        public void setEmailId(String email) { this.emailId = email; }
    }
}
