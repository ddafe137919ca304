/*
 * Holds one mutable integer type code, which the empty constructor leaves at zero.
 */
namespace BelroDor.Models
{
    public class PushNotification
    {
        public int NotificationType { get; set; }

        public PushNotification()
        {

        }
    }
}
