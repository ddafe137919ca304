/*
 * Asynchronous contract for the backend operations the UI requests: sign-in and password reset,
 * device registration, child profiles, per-account filtering, parent mode, update checks,
 * uninstall details, migration and launching URLs. Each call returns a task, so callers await the
 * Result.
 */
using Valtedor.Results;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.Models;

namespace Valtedor.Service
{
    interface IValtedorService
    {
        Task<Result> LoginAsync(string email, string password);

        Task<Result> ResetPasswordAsync(string email);

        Task<Result> MapChildProfileForWindowsAccountAsync(string windowsAccountSID, string childProfileUuid);

        Task<Result> DisableFilterForUsers(List<string> windowsAccounts);

        /// <summary>
        /// encodedImage defaults to null, so callers can add a child without passing an image.
        /// </summary>
        Task<Result> AddChildAsync(string name, System.DateTime birthDay, int filterLevel, string encodedImage = null);

        Task<Result> RegisterDeviceAsync();

        Task<Result> EnableParentModeAsync(ParentMode parentMode);

        Task<Result> DisableParentModeAsync();

        Task<Result> CheckForUpdatesAsync();

        /// <summary>
        /// This is the only member whose Result carries a payload, an UninstallInfo.
        /// </summary>
        Task<Result<UninstallInfo>> GetUninstallInfoAsync();

        Task<Result> MigrateToFalconAsync(string email, string password);

        Task<Result> LaunchUrlAsync(string url);
    }
}
