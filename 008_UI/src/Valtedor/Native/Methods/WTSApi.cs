/*
 * Declares WTS calls that read one piece of session information into a system-allocated buffer and
 * then free that buffer.
 */
using Valtedor.Native.Enum;
using System;
using System.Runtime.InteropServices;

namespace Valtedor.Native.Methods
{
    public static class WTSApi
    {
        /// <summary>
        /// ppBuffer must be released with WTSFreeMemory after reading, and pBytesReturned gives its
        /// size in bytes. No CharSet is set, so the ANSI variant is bound and string results are
        /// ANSI text.
        /// </summary>
        [DllImport("Wtsapi32.dll")]
        public static extern bool WTSQuerySessionInformation(
            IntPtr hServer,
            int sessionId,
            WTS_INFO_CLASS wtsInfoClass,
            out IntPtr ppBuffer,
            out int pBytesReturned
        );

        [DllImport("Wtsapi32.dll")]
        public static extern void WTSFreeMemory(IntPtr pointer);
    }
}
