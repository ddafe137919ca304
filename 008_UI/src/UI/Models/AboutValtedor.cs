/*
 * Holds version details for an about screen, parses both version strings and decides whether a
 * newer version is available.
 */
using System;

namespace UI.Models
{
    public class AboutValtedor
    {
        public Version CurrentVersion { get; }
        public Version LatestVersion { get; }
        public string DownloadUrl { get; }
        public DateTime? LastChecked { get; }
        public bool IsUpdateAvailable { get; }

        public AboutValtedor(string currentVersion, string latestVersion, string downloadUrl, DateTime? lastChecked)
        {
            CurrentVersion = Version.Parse(currentVersion);
            // A null or empty latest version falls back to the current one, so IsUpdateAvailable
            // is false in that case. Version.Parse throws on a malformed string.
            LatestVersion = Version.Parse(string.IsNullOrEmpty(latestVersion) ? currentVersion : latestVersion);
            LastChecked = lastChecked;
            DownloadUrl = downloadUrl;
            // Version compares each component as a number, so 1.10.0 counts as newer than 1.2.0.
            IsUpdateAvailable = LatestVersion.CompareTo(CurrentVersion) > 0;
        }
    }
}
