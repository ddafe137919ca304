/*
 * Declares the numeric command codes, the failure and success values that responses report, and a
 * delegate taking a window handle and an int and returning bool.
 */
using System;
using System.ServiceProcess;

namespace TelroTor
{
    public delegate bool CallBack(IntPtr hwnd, int lParam);

    /// <summary>
    /// Read and setup commands are numbered from 256, and app-blocker, device and version commands
    /// from 512. Every value is explicit, so reordering members leaves the codes unchanged.
    /// </summary>
    internal enum ValtedorReadCommand
    {
        UI_READ_AUTHENTICATION_CMD      = 256,
        UI_READ_GET_CHILD_LIST_CMD      = 257,
        UI_READ_GET_SYS_ELRANEX_USER_MAP_CMD = 258,
        UI_READ_SET_SYS_ELRANEX_USER_MAP_CMD = 259,
        UI_READ_GET_WINDOWS_USERS_CMD   = 260,
        UI_INITIALIZE_CMD               = 261,
        UI_READ_SET_CHILD_LIST_CMD      = 262,
        UI_READ_DEFAULT_CMD             = 263,
        UI_READ_CHECKIN_CMD             = 264,
        UI_READ_CHECKOUT_CMD            = 265,
        UI_READ_TOKEN_UPDATE_CMD        = 266,
        UI_READ_REGISTER_DEVICE_CMD     = 267,
        UI_READ_GET_DASHBOARD_URL_CMD   = 268,
        UI_ENABLE_APP_BLOCKER_CMD       = 512,
        UI_DISABLE_APP_BLOCKER_CMD      = 513,
        UI_ALLOW_EXE_CMD                = 514,
        UI_BLOCK_EXE_CMD                = 515,
        UI_ALLOW_INSTALL_CMD            = 516,
        UI_BLOCK_INSTALL_CMD            = 517,
        UI_GET_BLOCKED_EXELIST_CMD      = 518,
        UI_GET_DEVICE_LIST_CMD          = 519,
        UI_GET_UNINSTALL_AUTH_STATUS_CMD = 520,
        UI_GET_VERSION_CMD              = 521,
        UI_SET_VERSION_CMD              = 522,
        UI_GET_UPDATE_INFO_CMD          = 523,

    }

    /// <summary>
    /// Compared with CommandResponse.getStatus() cast to int, as ConfirmChangeWebFilter does.
    /// </summary>
    public enum ResponseStatus
    {
        COMMAND_FAILED = 0,
        COMMAND_SUCCESS = 1,
    }

}
