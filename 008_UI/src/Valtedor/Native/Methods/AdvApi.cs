/*
 * Declares advapi32 calls that resolve an account name to its binary SID and render a SID as a
 * string.
 */
using Valtedor.Native.Enum;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Valtedor.Native.Methods
{
    public static class AdvApi
    {
        /// <summary>
        /// cbSid and cchReferencedDomainName are passed in and out. On ERROR_INSUFFICIENT_BUFFER
        /// the API writes the required sizes back, so a caller can allocate buffers of those sizes
        /// and call again.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool LookupAccountName(
            string lpSystemName,
            string lpAccountName,
            [MarshalAs(UnmanagedType.LPArray)] byte[] Sid,
            ref uint cbSid,
            StringBuilder ReferencedDomainName,
            ref uint cchReferencedDomainName,
            out SID_NAME_USE peUse
        );

        /// <summary>
        /// The string that ptrSid points to is allocated by the system. It must be released with
        /// Kernel.LocalFree after it has been read.
        /// </summary>
        [DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool ConvertSidToStringSid(
            [MarshalAs(UnmanagedType.LPArray)] byte[] pSID,
            out IntPtr ptrSid
        );
    }
}
