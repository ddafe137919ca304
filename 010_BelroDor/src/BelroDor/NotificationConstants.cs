/*
 * Holds the shared numeric ids, activation-argument keys, texts and action values for the app's
 * toast notifications. App's activation handler reads the id key back as an integer and switches
 * on ids 100 to 102 to decide what a click does. The action key is compared with
 * request_grace_time, so a toast's buttons and its handler must use the same strings.
 */
namespace BelroDor
{
   public static class NotificationConstants
    {
        public const int NOTIFICATION_ID_LAUNCH_CLIENT = 100;
        public const int NOTIFICATION_ID_APP_UPDATE = 101;
        public const int NOTIFICATION_ID_FREE_TIME_LIMIT_WARNING = 102;

        public const string TOAST_ARG_NOTIFICATION_ID = "NotificationId";
        public const string TOAST_ARG_NOTIFICATION_ACTION = "NotificationAction";
        public const string TOAST_ARG_CHILD_UUID = "NotificationArgChildUuid";


        public const string NOTIFICATION_TITLE_FILTER_DISABLED = "Valtedor Filter Disabled";
        public const string NOTIFICATION_INFO_FILTER_DISABLED = "Click here to Enable Valtedor Filter";

        public const string NOTIFICATION_TITLE_APP_UPDATE_AVAILABLE = "Valtedor Update Available";
        public const string NOTIFICATION_INFO_APP_UPDATE_AVAILABLE = "Click here to download and install the Update.!";

        public const string NOTIFICATION_GROUP_FREE_TIME_WARNING = "GroupFreeTimeWarningToasts";
        /// <summary>
        /// Two placeholders, filled in with string.Format, give one tag per pair of values.
        /// </summary>
        public const string NOTIFICATION_TAG_FREE_TIME_LIMIT_WARNING_FORMAT = "{0}_{1}";
        public const string NOTIFICATION_TITLE_FREE_TIME_LIMIT_WARNING = "Screen Time Alert";
        public const string NOTIFICATION_INFO_FREE_TIME_LIMIT_WARNING = "You are running out of Screen Time - less than 5 mins left.";

        public const string NOTIFICATION_ACTION_REQUEST_GRACE_TIME = "request_grace_time";
        public const string NOTIFICATION_ACTION_CONTENT_REQUEST_GRACE_TIME = "Request 15 minutes";
    }
}
