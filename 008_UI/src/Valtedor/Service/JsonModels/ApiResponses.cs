/*
 * Data classes that hold the service's IPC responses. ValtedorService copies their values into UI
 * model types and the settings store instead of keeping these objects.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Valtedor.Service.JsonModels
{
    class BaseResponse
    {
        public ApiResponseStatus Status { get; set; }
    }

    class ApiResponseStatus
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }

    class LoginResponse
    {
        public User User { get; set; }
        public List<ManagedUser> ManagedUsers { get; set; }
        public bool DeviceRegistered { get; set; }
        /// <summary>
        /// Keys are Windows account SIDs and values are child profile UUIDs. LoginAsync attaches
        /// the matching child profile to each listed account.
        /// </summary>
        public Dictionary<string, string> UserMap { get; set; }
        public UpdateInfo UpdateInfo { get; set; }
        public ParentMode ParentMode { get; set; }
    }

    public class User
    {
        public string Uuid { get; set; }
        public string Name { get; set; }
    }

    public class ManagedUser
    {
        public string UUID { get; set; }
        public string Name { get; set; }
        public string Thumbnail { get; set; }
    }

    public class AddManagedUserResponse
    {
        public ManagedUser ManagedUser { get; set; }
    }

    public class CheckForUpdatesResponse
    {
        public UpdateInfo UpdateInfo { get; set; }
    }

    public class UpdateInfo
    {
        public string CurrentVersion { get; set; }
        public string LatestVersion { get; set; }
        public string DownloadUrl { get; set; }
        /// <summary>
        /// Unix timestamp. LoginAsync treats 0 as "never checked" and stores null instead of
        /// converting it.
        /// </summary>
        public long LastChecked { get; set; }
    }

    public class ParentMode
    {
        /// <summary>
        /// Integer that LoginAsync casts into the ParentMode.ParentModeType enum used by the
        /// settings store.
        /// </summary>
        public int ParentModeType { get; set; }
        public long EndTime { get; set; }
    }

    public class UninstallInfo
    {
        public bool Authentication { get; set; }
    }
}
