/*
 * Push that raises a screen-time warning toast for the child with ChildUuid.
 */
namespace BelroDor.Models
{
    public class FreeTimeLimitPushNotification : IPushNotification
    {
        public string ChildUuid { get; set; }
    }
}
