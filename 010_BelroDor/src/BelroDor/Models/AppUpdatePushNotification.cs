/*
 * Marks an app-update push; it has no fields, so only its type matters.
 */
namespace BelroDor.Models {
    public class AppUpdatePushNotification : IPushNotification {
    }
}
