/*
 * Three 16-bit command codes: one with high byte 0x03, two with 0x04.
 */
namespace SynoTec
{
    enum ValtedorReadCommand
    {
        NOTIFIER_ENABLE_CMD = 0x0300,
        NOTIFIER_SHOW_NOTIFICATION_CMD = 0x0400,
        NOTIFIER_CHANGE_ICON_CMD = 0x0401
    };
}
