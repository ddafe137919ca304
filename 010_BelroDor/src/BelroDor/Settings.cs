using Microsoft.Win32;
using System;
using System.Security.Principal;

namespace BelroDor {
    public static class Settings {
        /// <summary>
        /// Builds a path under HKLM, trying the Wow6432Node key before the native one; returns null
        /// when neither Valtedor key exists.
        /// </summary>
        private static string GetRegistryPathFor(string subKey) {

            /* Jump to lcoal machine Valtedor Key */
            string valtedorKey = "Software\\Wow6432Node\\Valtedor";
            RegistryKey setting = Registry.LocalMachine.OpenSubKey(valtedorKey);
            if (setting == null) {
                valtedorKey = "Software\\Valtedor";
                setting = Registry.LocalMachine.OpenSubKey(valtedorKey);
            }

            if (setting == null) {
                return null;
            }

            string environmentVariable = setting.GetValue("Environment")?.ToString();
            setting?.Close();

            // Environment "dev" or "staging" (any case) redirects to a sibling key, e.g.
            // Software\Valtedor becomes Software\ValtedorDev; other values keep the base key.
            if (environmentVariable != null) {
                if (environmentVariable.Equals("dev", StringComparison.InvariantCultureIgnoreCase)) {
                    valtedorKey += "Dev";
                }

                if (environmentVariable.Equals("staging", StringComparison.InvariantCultureIgnoreCase)) {
                    valtedorKey += "Staging";
                }
            }

            return valtedorKey + "\\" + subKey;
        }

        /// <summary>
        /// Opens the key under the product key, or gives null when neither product key exists.
        /// </summary>
        private static RegistryKey OpenSettingKey(string subKey) {
            string path = GetRegistryPathFor(subKey);
            return path == null ? null : Registry.LocalMachine.OpenSubKey(path);
        }

        public static string GetDashboardUrlForCurrentUser() {
            return GetDashboardUrlForUser(WindowsIdentity.GetCurrent().User.ToString());
        }

        /// <summary>
        /// Two lookups: UserMap maps the SID to a child UUID, then ChildInfo\&lt;uuid&gt; holds
        /// DashboardURL. Returns null for a blank SID or any missing key or value.
        /// </summary>
        public static string GetDashboardUrlForUser(string userSID) {
            if (string.IsNullOrWhiteSpace(userSID)) {
                return null;
            }
            using (RegistryKey userMapSetting = OpenSettingKey("UserMap")) {
                var childUuid = userMapSetting?.GetValue(userSID)?.ToString();
                using (RegistryKey childInfoSetting = OpenSettingKey("ChildInfo\\" + childUuid)) {
                    return childInfoSetting?.GetValue("DashboardURL")?.ToString();
                }
            }
        }

        /// <summary>
        /// A missing key or blank value means off; any nonzero integer means on.
        /// </summary>
        public static bool IsParentModeEnabled() {
            using (RegistryKey deviceInfoSetting = OpenSettingKey("DeviceInfo")) {
                var parentMode = deviceInfoSetting?.GetValue("ParentModeStatus")?.ToString();
                if (string.IsNullOrWhiteSpace(parentMode)) {
                    return false;
                }

                return Convert.ToInt32(parentMode) != 0;
            }
        }

        /// <summary>
        /// Only the presence of the AdminInfo key counts, not its contents.
        /// </summary>
        public static bool IsUserLoggedIn() {
            using (RegistryKey adminInfoSetting = OpenSettingKey("AdminInfo")) {
                return adminInfoSetting != null;
            }
        }
    }
}
