/*
 * Update details: two version strings, a download URL and a LastChecked number.
 */
namespace BelroDor.Models
{
    public class UpdateInfo
    {
        public string CurrentVersion { get; set; }
        public string LatestVersion { get; set; }
        public string DownloadUrl { get; set; }
        public long LastChecked { get; set; }
    }
}
