// Stand-in for the filter service (not the real one): the state its pipes share, kept in memory.
// Accounts with their children and devices come from service-data.json; what the clients set
// (log-in, check-in, registration, user maps, blocked apps, parent mode ...) is what later
// commands read, whichever pipe they come over.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace FilterServiceStandIn
{
    public class Child
    {
        public string Uuid, Name, Age, FilterLevel, Thumbnail;
    }

    public class Device
    {
        public string Uuid, Name, Type;
    }

    public class Account
    {
        public string Email, Password, Uuid, Name;
        /// <summary>"falcon" for an account of the other product: the UI's log-in answers 108 for it.</summary>
        public string Product;
        public int DeviceLimit;
        public List<Device> Devices = new List<Device>();
        public List<Child> Children = new List<Child>();
    }

    public class WindowsUser
    {
        public string Name, Sid;
    }

    public class UpdateInfo
    {
        public string CurrentVersion, LatestVersion, DownloadUrl;
        public long LastChecked;
    }

    public class ServiceState
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, IncludeFields = true };

        // From the data file.
        public List<Account> Accounts = new List<Account>();
        public bool UninstallProtection;
        public List<WindowsUser> WindowsUsers = new List<WindowsUser>();
        public string DashboardUrl, Version;
        public UpdateInfo UpdateInfo;

        // Set by the clients. The device belongs to the account it was registered with.
        public Account LoggedIn, Registered;
        public string DeviceSerial;
        public bool CheckedIn, TokenUpdated, UninstallAuthorised, AppBlockerEnabled;
        public Dictionary<string, string> UserMap = new Dictionary<string, string>();
        public Dictionary<string, string> BlockedApps = new Dictionary<string, string>();
        public int ParentModeType;
        public long ParentModeEndTime;
        public List<string> LaunchedUrls = new List<string>();
        /// <summary>The notifiers' reply pipes and account SIDs, by user name, from their init requests.</summary>
        public Dictionary<string, string> NotifierPipes = new Dictionary<string, string>(), NotifierSids = new Dictionary<string, string>();
        /// <summary>Seconds of screen time the notifier asked for from a free-time toast.</summary>
        public List<int> GraceRequests = new List<int>();

        /// <summary>Every pipe handler runs its command under this lock.</summary>
        public readonly object Gate = new object();

        public static ServiceState Load(string dataFile)
        {
            return JsonSerializer.Deserialize<ServiceState>(File.ReadAllText(dataFile), Json);
        }

        public Account FindAccount(string email, string password)
        {
            return Accounts.Find(a => string.Equals(a.Email, email, System.StringComparison.OrdinalIgnoreCase) && a.Password == password);
        }

        /// <summary>
        /// Registers this device (its serial) with the account; false past the account's device
        /// limit. A device already registered with it counts once.
        /// </summary>
        public bool Register(Account account)
        {
            if (!account.Devices.Exists(d => d.Uuid == DeviceSerial))
            {
                if (account.Devices.Count >= account.DeviceLimit)
                    return false;
                account.Devices.Add(new Device { Uuid = DeviceSerial, Name = System.Environment.MachineName, Type = "Windows" });
            }
            Registered = account;
            return true;
        }
    }
}
