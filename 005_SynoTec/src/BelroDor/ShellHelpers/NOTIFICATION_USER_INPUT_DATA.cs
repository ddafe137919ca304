/*
 * Holds a key and a value string, each marshaled as a pointer to a null-terminated UTF-16 string
 * for native code.
 */
using System;
using System.Runtime.InteropServices;

namespace BelroDor.ShellHelpers
{
    [Serializable]
    public struct NOTIFICATION_USER_INPUT_DATA
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Key;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Value;
    }
}
