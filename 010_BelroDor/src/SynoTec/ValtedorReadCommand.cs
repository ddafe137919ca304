namespace SynoTec
{
    /// <summary>
    /// Codes of the notifier's commands; each member's value is the code itself, not a position in
    /// the list.
    /// </summary>
    internal enum ValtedorReadCommand
    {
        NOTIFIER_ENABLE_CMD = 0x0300,  //768
        NOTIFIER_SHOW_NOTIFICATION_CMD = 0x400,  // 1024
        NOTIFIER_CHANGE_ICON_CMD = 0x401  //1025
    }
}
