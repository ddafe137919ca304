/*
 * Describes a local Windows account by its SID, its name and its privilege level, together with an
 * associated Child profile.
 */
namespace UI.Models
{
    public class WindowsAccount
    {
        public enum WindowsAccountType
        {
            Guest,
            Standard,
            Administrator
        }

        public string SID { get; }
        public string Name { get; }

        public WindowsAccountType AccountType { get; }

        /// <summary>
        /// Holds the Child passed to the constructor. Nothing here rejects null, so readers should
        /// not assume a profile is present.
        /// </summary>
        public Child ValtedorChildProfile { get; }

        public WindowsAccount(string sid, string name, WindowsAccountType accountType, Child childProfile)
        {
            SID = sid;
            Name = name;
            AccountType = accountType;
            ValtedorChildProfile = childProfile;
        }
    }
}
