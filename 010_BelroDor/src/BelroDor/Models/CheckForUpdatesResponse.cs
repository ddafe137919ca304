/*
 * Holds a single UpdateInfo with the details of an available update.
 */
namespace BelroDor.Models
{
    public class CheckForUpdatesResponse
    {
        public UpdateInfo UpdateInfo { get; set; }
    }
}
