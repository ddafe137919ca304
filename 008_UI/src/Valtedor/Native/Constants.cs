/*
 * Win32 values used with the native calls: the current-session marker for WTS functions and error
 * codes as reported by GetLastError.
 */
namespace Valtedor.Native
{
    public static class Constants
    {
        public const int WTS_CURRENT_SESSION = -1;

        public const int NO_ERROR = 0;
        public const int ERROR_INSUFFICIENT_BUFFER = 122;
        public const int ERROR_INVALID_FLAGS = 1004;
    }
}
