/*
 * Exposes LocalFree for releasing memory that Win32 calls such as ConvertSidToStringSid allocate.
 */
using System;
using System.Runtime.InteropServices;

namespace Valtedor.Native.Methods
{
    public static class Kernel
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr LocalFree(IntPtr hMem);
    }
}
