using Valtedor.Service;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using UI.Models;
using Valtedor.Native.Methods;

namespace Valtedor.Utils
{
    static class WindowsUtils
    {
        /// <summary>
        /// Returns the serial of the WMI physical medium whose identity contains PHYSICALDRIVE0,
        /// with spaces and dots removed, so " AB 12.34 " becomes "AB1234". Other drives are
        /// ignored, and a missing serial, no match or any exception all give an empty string.
        /// </summary>
        public static string GetHDDSerial()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                foreach (ManagementObject wmi_HD in searcher.Get())
                {
                    //get the hardware serial no
                    if (wmi_HD.ToString().Contains("PHYSICALDRIVE0"))
                    {
                        if (wmi_HD["SerialNumber"] != null)
                            return wmi_HD["SerialNumber"].ToString().Replace(" ", string.Empty).Replace(".", string.Empty);
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return string.Empty;
        }

        public static List<WindowsAccount> GetWindowsAccounts()
        {
            List<WindowsAccount> windowsAccounts = new List<WindowsAccount>();
            try
            {
                IntPtr bufPtr;
                int userCount;
                NetUserService.USER_INFO_1[] winUsers;
                // Level 1 enumeration of normal accounts into a single native buffer; userCount
                // gives how many USER_INFO_1 records are copied out below.
                NetUserService.NetUserEnum(null, 1, NetUserService.FILTER_NORMAL_ACCOUNT, out bufPtr, -1, out userCount, out int entriesRead, out int totalEntries);
                winUsers = new NetUserService.USER_INFO_1[userCount];
                if (userCount > 0)
                {
                    IntPtr iter = bufPtr;
                    // Walks the native buffer record by record, advancing by the marshalled struct
                    // size, and frees the buffer only after every record has been copied into a
                    // managed struct.
                    for (int i = 0; i < userCount; i++)
                    {
                        winUsers[i] = (NetUserService.USER_INFO_1)Marshal.PtrToStructure(iter, typeof(NetUserService.USER_INFO_1));
                        iter = IntPtr.Add(iter, Marshal.SizeOf(typeof(NetUserService.USER_INFO_1)));
                    }
                    NetUserService.NetApiBufferFree(bufPtr);
                }

                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_UserAccount");
                foreach (ManagementObject user in searcher.Get())
                {
                    // Skips the listed built-in and helper accounts by name, any account whose
                    // AccountType is not 512, non-local accounts and disabled ones.
                    if (user["Name"].ToString() == "Administrator" ||
                        user["Name"].ToString() == "HomeGroupUser$" ||
                        user["Name"].ToString().Contains("defaultuser") ||
                        user["AccountType"].ToString() != "512" ||
                        user["LocalAccount"].ToString() == "False" ||
                        user["Disabled"].ToString() == "True") continue;

                    // The display name falls back to the login name when FullName is empty. The
                    // account type is the privilege level of the NetUserEnum record with the same
                    // name; a name with no such record makes First throw, which sends control to
                    // the fallback below.
                    windowsAccounts.Add(new WindowsAccount(user["SID"].ToString(),
                        string.IsNullOrEmpty(user["FullName"].ToString()) ? user["Name"].ToString() : user["FullName"].ToString(),
                        (WindowsAccount.WindowsAccountType)winUsers.First((winuser) => winuser.usri1_name.Equals(user["Name"])).usri1_priv, null));

                }

            }
            catch (Exception ex)
            {
                //if exception hasappened then get the local user list without user types
                Logger.LogError("windows user list exception", ex);
                // Drops any accounts added before the failure, so the fallback list starts empty;
                // every account found there is typed Administrator because no privilege level is
                // available on that path.
                windowsAccounts.Clear();

                var machineName = Environment.MachineName;

                var localMachine = new DirectoryEntry("WinNT://" + machineName);

                foreach (DirectoryEntry userEntry in localMachine.Children)
                {
                    if (userEntry.SchemaClassName != "User")
                        continue;

                    if (((int)userEntry.Properties["UserFlags"].Value & 0x0002) == 0x0002)
                        continue;   //user flag disabled

                    if (userEntry.Name.Length > 0)
                    {
                        NTAccount account = new NTAccount(userEntry.Name);
                        // Translates the bare login name to a SecurityIdentifier to get the same
                        // SID string form the WMI path supplies.
                        SecurityIdentifier sid = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
                        windowsAccounts.Add(new WindowsAccount(sid.ToString(), userEntry.Name, WindowsAccount.WindowsAccountType.Administrator, null));
                    }
                }
            }
            return windowsAccounts;
        }

        public static string GetLoggedInUserName()
        {
            // SYSTEM is returned when the session query fails or reports an empty name.
            string activeUser = "SYSTEM";

            IntPtr pBuffer;
            int iBuffer;

            if (Native.Methods.WTSApi.WTSQuerySessionInformation(IntPtr.Zero, Native.Constants.WTS_CURRENT_SESSION, Native.Enum.WTS_INFO_CLASS.WTSUserName, out pBuffer, out iBuffer))
            {
                // A length of 1 or less holds at most the terminating byte, so the name is treated
                // as absent.
                if (iBuffer > 1)
                {
                    activeUser = Marshal.PtrToStringAnsi(pBuffer);
                    WTSApi.WTSFreeMemory(pBuffer);

                    //get domain of user
                    if (Native.Methods.WTSApi.WTSQuerySessionInformation(IntPtr.Zero, Native.Constants.WTS_CURRENT_SESSION, Native.Enum.WTS_INFO_CLASS.WTSDomainName, out pBuffer, out iBuffer))
                    {
                        if (iBuffer > 1)
                        {
                            activeUser = $"{Marshal.PtrToStringAnsi(pBuffer)}\\" + activeUser;
                            WTSApi.WTSFreeMemory(pBuffer);
                        }
                    }
                }
            }

            return activeUser;
        }

        public static string GetLoggedInUserSID()
        {
            string accountName = WindowsUtils.GetLoggedInUserName();

            Byte[] Sid = null;
            uint cbSid = 0;
            StringBuilder referencedDomainName = new StringBuilder();
            uint cchReferencedDomainName = (uint)referencedDomainName.Capacity;
            Native.Enum.SID_NAME_USE sidUse;
            int err = 0;


            // The first call passes a null SID buffer and zero size so the API reports the sizes
            // it needs in cbSid and cchReferencedDomainName, whose start value is the
            // StringBuilder default capacity of 16. A success here is taken as the local system
            // case and returns null.
            if (!Native.Methods.AdvApi.LookupAccountName(null, accountName, Sid, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out sidUse))
            {
                err = Marshal.GetLastWin32Error();
                // These two errors are treated as a too-small buffer; any other error skips the
                // second call and returns null.
                if (err == Native.Constants.ERROR_INSUFFICIENT_BUFFER || err == Native.Constants.ERROR_INVALID_FLAGS)
                {
                    // Allocates the reported sizes and repeats the lookup, keeping its error code
                    // if it fails.
                    Sid = new byte[cbSid];
                    referencedDomainName.EnsureCapacity((int)cchReferencedDomainName);
                    err = 0;
                    if (!Native.Methods.AdvApi.LookupAccountName(null, accountName, Sid, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out sidUse))
                        err = Marshal.GetLastWin32Error();
                }
            }
            else // local system- sid not found
                return null;


            // Only a lookup that ended without error reaches conversion; the native string is
            // copied into managed memory before LocalFree releases it.
            if (err == 0)
            {
                IntPtr accountSID;
                if (!Native.Methods.AdvApi.ConvertSidToStringSid(Sid, out accountSID))
                {
                    err = Marshal.GetLastWin32Error();
                    Console.WriteLine("Could not convert sid to string. Error : {0}", err);
                }
                else
                {
                    string sAccountSID = Marshal.PtrToStringAuto(accountSID);
                    Kernel.LocalFree(accountSID);
                    return sAccountSID;
                }
            }

            return null;
        }

        public static void LaunchUrl(string url)
        {
            // Passes the string straight to Process.Start with no checks of its own.
            System.Diagnostics.Process.Start(url);
        }
    }
}
