using System.Collections.Generic;

namespace BelroDor.Win10
{
    /// <summary>
    /// One toast: its title and text, what kind of notification it is, and the arguments of the
    /// command that raised it.
    /// </summary>
    public class Notification
    {
        public string Title;
        public string Description;
        public NotificationType type;
        public Dictionary<string, string> args;
    }
}
