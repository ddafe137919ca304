/*
 * Pairs optional settings state with an optional push; the service skips either one when it is
 * null.
 */
namespace BelroDor.Models
{
    public class Notification
    {
        public SettingsNotification SettingsNotification { get; set; }
        public IPushNotification PushNotification { get; set; }
    }
}
