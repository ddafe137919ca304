/*
 * Empty push type; on receipt, the service clears every free-time warning toast.
 */
namespace BelroDor.Models
{
    public class ClearFreeTimeToastsPushNotification : IPushNotification
    {
    }
}
