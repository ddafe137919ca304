using System;
using System.Runtime.InteropServices;

namespace Valtedor.Native.Methods
{
    /// <summary>
    /// netapi32 calls that list the local accounts with their privilege level (level 1 entries);
    /// the older clients call it NetworkAPI.
    /// </summary>
    public static class NetUserService
    {
        /// <summary>
        /// Filter value that makes NetUserEnum list normal user accounts only.
        /// </summary>
        public const int FILTER_NORMAL_ACCOUNT = 2;
        public const int USER_PRIV_GUEST = 0;
        public const int USER_PRIV_USER = 1;
        /// <summary>
        /// usri1_priv holds one of these three levels.
        /// </summary>
        public const int USER_PRIV_ADMIN = 2;

        /// <summary>
        /// The field order and types must match the native level 1 layout exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct USER_INFO_1
        {
            public string usri1_name;
            public string usri1_password;
            public int usri1_password_age;
            public int usri1_priv;
            public string usri1_home_dir;
            public string usri1_comment;
            public int usri1_flags;
            public string usri1_script_path;
        }

        /// <summary>
        /// Returns 0 on success, and the buffer it allocates must be released with
        /// NetApiBufferFree.
        /// </summary>
        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetUserEnum(string servername, int level, int filter, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, out int resume_handle);

        [DllImport("netapi32.dll")]
        public static extern int NetApiBufferFree(IntPtr Buffer);
    }
}
