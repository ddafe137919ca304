/*
 * Settings state that picks the tray icon, its tooltip and the child-specific menu items.
 */
namespace BelroDor.Models
{
    public class SettingsNotification
    {
        public bool Authenticated { get; set; }
        public bool ParentModeEnabled { get; set; }
        public string ChildUuid { get; set; }
        public string ChildName { get; set; }
    }
}
