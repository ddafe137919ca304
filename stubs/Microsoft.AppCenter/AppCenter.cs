// Stand-in for Microsoft.AppCenter and Microsoft.AppCenter.Analytics (a telemetry service; the
// packages are not served here): the members the UI calls. Nothing is sent anywhere; the calls
// are kept in memory, so a caller can see what would have been reported.
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string UserId { get; private set; }

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static readonly List<string> TrackedEvents = new List<string>();

        public static void TrackEvent(string name)
        {
            lock (TrackedEvents)
                TrackedEvents.Add(name);
        }
    }
}
