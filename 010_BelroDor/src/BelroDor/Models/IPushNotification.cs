namespace BelroDor.Models
{
    /// <summary>
    /// A notification the service pushes to the notifier; PushNotificationJsonConverter reads
    /// which kind it is.
    /// </summary>
    public interface IPushNotification
    {
    }
}
