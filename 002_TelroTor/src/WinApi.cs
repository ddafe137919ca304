using System;
using System.Runtime.InteropServices;

namespace TelroTor
{
    /// <summary>
    /// user32 calls that bring the running instance's window to the front.
    /// </summary>
    public static class WinApi
    {
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
