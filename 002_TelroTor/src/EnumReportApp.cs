/*
 * Looks through the desktop's top-level windows for one titled exactly "Galbera" that belongs to a
 * chosen process. The caller sets ValtedorProcess, calls EnumWindows with Report as the callback,
 * and then reads Handle. Handle is not reset before a search, so a search that finds nothing
 * leaves the previous value or IntPtr.Zero.
 */
using System.Runtime.InteropServices;
using System.Text;


namespace TelroTor
{
    /// <summary>
    /// Finds the top-level window titled "Galbera" owned by the process id in ValtedorProcess, and
    /// stores its handle in Handle.
    /// </summary>
    public class EnumReportApp
    {
        public static int ValtedorProcess;
        public static System.IntPtr Handle;

        [DllImport("user32")]
        public static extern int EnumWindows(CallBack x, int y);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowThreadProcessId(System.IntPtr hwnd, out int ID);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowTextLength(System.IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int GetWindowText(System.IntPtr hwnd, out string str, int maxcount);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(System.IntPtr hWnd, StringBuilder strText, int maxCount);

        /// <summary>
        /// EnumWindows calls this once for each top-level window. Returning true continues the
        /// walk, and returning false stops it at the first match. The buffer holds length + 1
        /// characters so the title fits with its terminating null. Windows with an empty title are
        /// skipped before any text is read.
        /// </summary>
        public static bool Report(System.IntPtr hwnd, int lParam)
        {
            int ID;

            int length = GetWindowTextLength(hwnd);
            if (length > 0)
            {
                StringBuilder title = new StringBuilder(length + 1);
                GetWindowText(hwnd, title, title.Capacity);

                string temp = title.ToString();

                if (temp.Equals("Galbera"))
                {
                    GetWindowThreadProcessId(hwnd, out ID);

                    if (ID == ValtedorProcess)
                    {
                        Handle = hwnd;
                        return false;
                    }
                }
            }
            return true;
        }
    } // end EnumReportApp

}
