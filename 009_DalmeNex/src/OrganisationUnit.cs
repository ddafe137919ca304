/*
 * Holds one organisational unit's name, path and parent and root names, together with lists of
 * child units and member users. Trees are built by calling addSubOU and addUser on each parent
 * unit.
 */
using System.Collections.Generic;


namespace DalmeNex
{
    public class OrganisationUnit
    {
        private string OuName;
        private string OuPath;
        private string parentOU;
        private string rootOU;

        /// <summary>
        /// Both lists stay null until a setter or the first add creates them, so getSubOUList and
        /// getUserList can return null.
        /// </summary>
        private List<OrganisationUnit> subOUList;
        private List<WinUser> userList;

        public string getParentOU()
        {
            return parentOU;
        }


        public string getRootOU()
        {
            return rootOU;
        }

        public string getOuPath()
        {
            return OuPath;
        }
        public string getOuName()
        {
            return OuName;
        }
        public List<OrganisationUnit> getSubOUList()
        {
            return subOUList;
        }
        public List<WinUser> getUserList()
        {
            return userList;
        }

        public void setParentOU(string parent)
        {
            parentOU = parent;
        }
        public void setRootOU(string root)
        {
            rootOU = root;
        }
        public void setOuPath(string path)
        {
            OuPath = path;
        }
        public void setOuName(string name)
        {
            OuName = name;
        }
        /// <summary>
        /// Stores the caller's list object itself, so later addSubOU calls add into that same list.
        /// Passing null makes the next add start a fresh list.
        /// </summary>
        public void setSubOUList(List<OrganisationUnit> subous)
        {
            subOUList = subous;
        }
        /// <summary>
        /// Same rules as setSubOUList: the caller's list is shared, and null is replaced by a new
        /// list on the next addUser.
        /// </summary>
        public void setUserList(List<WinUser> users)
        {
            userList = users;
        }

        /// <summary>
        /// Creates the list on the first add, so a unit that is never given children keeps a null
        /// list rather than an empty one.
        /// </summary>
        public void addSubOU(OrganisationUnit subou)
        {
            if (subOUList != null)
            {
                subOUList.Add(subou);
            }
            else
            {
                subOUList = new List<OrganisationUnit>();
                subOUList.Add(subou);

            }
        }

        /// <summary>
        /// Creates the list on the first add, so a unit that is never given users keeps a null list
        /// rather than an empty one.
        /// </summary>
        public void addUser(WinUser user)
        {
            if (userList != null)
            {
                userList.Add(user);
            }
            else
            {
                userList = new List<WinUser>();
                userList.Add(user);
            }
        }
    }
}
