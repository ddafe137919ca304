/*
 * Names, relative paths and codes shared across the application.
 */
namespace Valtedor
{
    public static class Constants
    {
        public const string MANAGER_SERVICE_NAME = "Valtedor_Manager";
        public const string SERVICE_NAME = "Valtedor_Service";
        /// <summary>
        /// Matches the notifier executable's file name without its extension, which is the form
        /// Windows uses for process names.
        /// </summary>
        public const string NOTIFIER_PROCESS_NAME = "SynoTec";
        /// <summary>
        /// The relative paths use Windows backslash separators and have no leading separator.
        /// </summary>
        public const string MANAGER_RELATIVE_PATH = @"Service Files\valtedor_manager.exe";
        public const string CLIENT_RELATIVE_PATH = @"User Interface Files\TelroTor.exe";
        public const string NOTIFIER_RELATIVE_PATH = @"User Interface Files\SynoTec.exe";
        public const string SERVICE_RELATIVE_PATH = @"Service Files\IOCP.exe";
        public const string FALCON_DIR_NAME = "Falcon";
        /// <summary>
        /// The API response code named as meaning the device limit has been reached.
        /// </summary>
        public const int API_CODE_DEVICE_LIMIT_REACHED = 613;
    }
}
