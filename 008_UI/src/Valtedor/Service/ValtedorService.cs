/*
 * Carries out the UI's account actions by sending IPC commands to the service and copying the
 * results into the shared ValtedorSettingsStore. LoginAsync fills the store with the user, child
 * profiles, device registration, Windows account mappings, update info and parent mode. On a
 * migration launch it then migrates the device and resends the migrated user map. The
 * single-account mapping overload, DisableFilterForUsers and RegisterDeviceAsync each rebuild a
 * full SID-to-child-UUID dictionary from the store and pass it to the dictionary overload, which
 * sends it only for a registered device. MigrateToFalconAsync replaces the installed service with
 * one from a sibling directory and relaunches the client.
 */
using Valtedor.Results;
using Valtedor.Service.Command;
using Valtedor.Stores;
using Valtedor.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using UI;
using UI.Models;
using TelroTor;

namespace Valtedor.Service
{
    class ValtedorService : IValtedorService
    {
        private readonly ValtedorSettingsStore _valtedorSettingsStore;

        public ValtedorService(ValtedorSettingsStore valtedorSettingsStore)
        {
            _valtedorSettingsStore = valtedorSettingsStore;
        }

        /// <summary>
        /// Sends the email with an MD5 hash of the password and fills the store only when the login
        /// succeeds. A failed login returns its result with the store untouched.
        /// </summary>
        public async Task<Result> LoginAsync(string email, string password)
        {
            Logger.LogInfo("Login");

            var shouldMigrate = App.AppLaunchType == AppLaunchType.Migration && String.IsNullOrEmpty(Environment.GetEnvironmentVariable("migrated"));

            // Reads the migration data from the third command-line argument (index 2, since index
            // 0 is the executable), AES-decrypts it and deserializes it with IPCService's JSON
            // options. A migration launch therefore needs at least three arguments.
            MigrationParams migrationParams = shouldMigrate ? JsonSerializer.Deserialize<MigrationParams>(AESCrypto.Decrypt(Environment.GetCommandLineArgs()[2]), IPCService.Instance.JsonOptions) : null;

            // Device is null when not migrating, because migrationParams is null then.
            var response = await new LoginCommand(new LoginCommand.Params(email, CryptoUtils.MD5(password), migrationParams?.Device)).ExecuteAsync();

            if (response.Success)
            {
                _valtedorSettingsStore.User = new User(response.Data.User.Uuid, response.Data.User.Name);
                _valtedorSettingsStore.ChildProfiles = response.Data.ManagedUsers.Select(managedUser => new Child(managedUser.UUID, managedUser.Name, managedUser.Thumbnail)).ToList();
                _valtedorSettingsStore.IsDeviceRegistered = response.Data.DeviceRegistered;

                // Accounts whose SID is in the returned map get the matching child profile, and
                // all other accounts are kept as they were. A UUID that matches no child profile
                // gives null from FirstOrDefault, which leaves that account unmapped.
                _valtedorSettingsStore.WindowsAccounts = _valtedorSettingsStore.WindowsAccounts.Select(account =>
                {
                    if (response.Data.UserMap.ContainsKey(account.SID))
                    {
                        var childUUID = response.Data.UserMap[account.SID];
                        var childProfile = _valtedorSettingsStore.ChildProfiles.FirstOrDefault(child => child.UUID == childUUID);

                        return new WindowsAccount(account.SID, account.Name, account.AccountType, childProfile);
                    }

                    return account;
                }).ToList();

                DateTime? lastChecked = null;

                // A zero timestamp means no check has happened yet, so AboutValtedor receives null
                // instead of the converted epoch time.
                if (response.Data.UpdateInfo.LastChecked != 0)
                {
                    lastChecked = response.Data.UpdateInfo.LastChecked.ParseUnixTimestamp();
                }

                _valtedorSettingsStore.AboutValtedor = new AboutValtedor(response.Data.UpdateInfo.CurrentVersion,
                    response.Data.UpdateInfo.LatestVersion,
                    response.Data.UpdateInfo.DownloadUrl, lastChecked);

                // Converts the integer type from the response into the enum, and passes the end
                // time through unchanged.
                _valtedorSettingsStore.ParentMode =
                    new ParentMode((ParentMode.ParentModeType) response.Data.ParentMode.ParentModeType,
                        response.Data.ParentMode.EndTime);

                _valtedorSettingsStore.LogSettings();

                // The device is migrated before the user map is sent, because the dictionary
                // overload sends the map only when IsDeviceRegistered is true, and that flag is
                // set just below. A failure here returns before "migrated" is set, so the next
                // login tries the migration again.
                if (shouldMigrate && migrationParams.Device != null)
                {
                    Logger.LogInfo("Executing Migrate device command");
                    var migrateResult = await new MigrateDeviceCommand().ExecuteAsync();
                    if (migrateResult.Failure)
                    {
                        return migrateResult;
                    }
                    Logger.LogInfo("Migration finished");
                    _valtedorSettingsStore.IsDeviceRegistered = true;
                    if (migrationParams.UserMap != null && migrationParams.UserMap.Count > 0)
                    {
                        Logger.LogInfo("Executing usermap command");
                        var mapResult = await MapChildProfileForWindowsAccountAsync(migrationParams.UserMap);
                        if (mapResult.Failure)
                        {
                            return mapResult;
                        }
                    }
                    // Set at process level only after the device migration and the optional map
                    // both succeed.
                    Environment.SetEnvironmentVariable("migrated", "1");
                }
            }

            // Returns the login response. If a migration step fails, that step's failure is
            // returned instead, even though the store already holds the login data.
            return response;
        }

        public async Task<Result> ResetPasswordAsync(string email)
        {
            return await new ResetPasswordCommand(email).ExecuteAsync();
        }

        //OVERLOAD 1
        public async Task<Result> MapChildProfileForWindowsAccountAsync(string windowsAccountSID, string childProfileUuid)
        {
            // Starts from every account that currently has a child profile and then adds or
            // overwrites one entry, because the service receives the whole map. For example, with
            // A→c1 and B unmapped, the call (B, c2) sends {A:c1, B:c2}. SIDs must be unique, since
            // ToDictionary throws on a duplicate key.
            var userMap = _valtedorSettingsStore.WindowsAccounts.Where(acc => acc.ValtedorChildProfile != null).ToDictionary(acc => acc.SID, acc => acc.ValtedorChildProfile.UUID);
            userMap[windowsAccountSID] = childProfileUuid;
            return await MapChildProfileForWindowsAccountAsync(userMap);
        }
        //OVERLOAD 2
        public async Task<Result> MapChildProfileForWindowsAccountAsync(Dictionary<string, string> userMap)
        {
            // While the device is unregistered, only the local store changes. RegisterDeviceAsync
            // later pushes the stored mapping. If the send fails, the method returns before the
            // store is touched.
            if (_valtedorSettingsStore.IsDeviceRegistered)
            {
                var result = await new SetSysElranexUserMapCommand(userMap).ExecuteAsync();
                if (result.Failure)
                {
                    return result;
                }
            }

            // Every account is rebuilt from the map, so an account missing from it loses its child
            // profile. LoginAsync works differently and keeps unlisted accounts as they are.
            _valtedorSettingsStore.WindowsAccounts = _valtedorSettingsStore.WindowsAccounts.Select(account =>
            {
                var childUUID = userMap.ContainsKey(account.SID) ? userMap[account.SID] : null;

                var childProfile = childUUID == null ? null : _valtedorSettingsStore.ChildProfiles.FirstOrDefault(child => child.UUID == childUUID);

                return new WindowsAccount(account.SID, account.Name, account.AccountType, childProfile);
            }).ToList();

            // If the current Windows user is not mapped to a child while parent mode is active,
            // parent mode is reset to Disabled with end time 0 in the store only. No
            // DisableParentModeCommand is sent here.
            if (!userMap.ContainsKey(WindowsIdentity.GetCurrent().User.ToString()) && _valtedorSettingsStore.ParentMode.Active)
                _valtedorSettingsStore.ParentMode = new ParentMode(ParentMode.ParentModeType.Disabled, 0);


            return new SuccessResult();
        }

        /// <summary>
        /// Removes the listed SIDs from the current mapping and sends what remains, which unmaps
        /// those accounts. SIDs that are not mapped are ignored. For example, {A:c1, B:c2} with [B,
        /// X] sends {A:c1}.
        /// </summary>
        public async Task<Result> DisableFilterForUsers(List<string> windowsAccounts)
        {
            var userMap = _valtedorSettingsStore.WindowsAccounts.Where(acc => acc.ValtedorChildProfile != null).ToDictionary(acc => acc.SID, acc => acc.ValtedorChildProfile.UUID);
            foreach (var sid in windowsAccounts)
            {
                if (userMap.ContainsKey(sid))
                {
                    userMap.Remove(sid);
                }
            }
            Logger.LogInfo($"MapCount:{userMap.Count}");
            foreach (var keyValuePair in userMap)
            {
                Logger.LogInfo("Map:" + keyValuePair.Key + "::" + keyValuePair.Value);
            }

            return await MapChildProfileForWindowsAccountAsync(userMap);
        }

        /// <summary>
        /// On success, the profile the service returns, with its UUID and thumbnail, is appended to
        /// the local child list.
        /// </summary>
        public async Task<Result> AddChildAsync(string name, DateTime birthDay, int filterLevel, string encodedImage)
        {
            var response = await new AddChildCommand(new AddChildCommand.Params(name, birthDay, filterLevel, encodedImage)).ExecuteAsync();

            if (response.Success)
            {
                _valtedorSettingsStore.ChildProfiles.Add(new Child(response.Data.ManagedUser.UUID, response.Data.ManagedUser.Name, response.Data.ManagedUser.Thumbnail));
                // Assigns the list to itself so that the ChildProfiles setter runs after the
                // in-place Add, which does not go through the setter.
                _valtedorSettingsStore.ChildProfiles = _valtedorSettingsStore.ChildProfiles;
            }

            return response;
        }

        public async Task<Result> RegisterDeviceAsync()
        {
            var result = await new RegisterDeviceCommand().ExecuteAsync();
            if (result.Failure)
            {
                return result;
            }
            // This is always true at this point, because a failure has already returned.
            _valtedorSettingsStore.IsDeviceRegistered = result.Success;

            // Pushes the mappings made while the device was unregistered, which until now existed
            // only in the store.
            var userMap = _valtedorSettingsStore.WindowsAccounts.Where(acc => acc.ValtedorChildProfile != null).ToDictionary(acc => acc.SID, acc => acc.ValtedorChildProfile.UUID);
            return await MapChildProfileForWindowsAccountAsync(userMap);
        }

        public async Task<Result> EnableParentModeAsync(ParentMode parentMode)
        {
            var response = await new EnableParentModeCommand(parentMode).ExecuteAsync();

            if (response.Success)
            {
                // The store keeps the same ParentMode object that was sent, and only after the
                // service accepts it.
                _valtedorSettingsStore.ParentMode = parentMode;
            }

            return response;
        }

        public async Task<Result> DisableParentModeAsync()
        {
            var response = await new DisableParentModeCommand().ExecuteAsync();

            if (response.Success)
            {
                _valtedorSettingsStore.ParentMode =
                    new ParentMode(ParentMode.ParentModeType.Disabled, 0);
            }

            return response;
        }

        public async Task<Result> CheckForUpdatesAsync()
        {
            var response = await new CheckForUpdatesCommand().ExecuteAsync();

            if (response.Success)
            {
                var latestUpdateInfo = response.Data;

                // Unlike LoginAsync, a LastChecked of 0 is passed to ParseUnixTimestamp here
                // instead of being turned into null.
                _valtedorSettingsStore.AboutValtedor = new AboutValtedor(latestUpdateInfo.CurrentVersion,
                    latestUpdateInfo.LatestVersion,
                    latestUpdateInfo.DownloadUrl, latestUpdateInfo.LastChecked.ParseUnixTimestamp());
            }

            return response;
        }

        public async Task<Result<UninstallInfo>> GetUninstallInfoAsync()
        {
            var response = await new UninstallInfoCommand().ExecuteAsync();

            if (response.Success)
            {
                var uninstallInfo = response.Data;
                // Converts the IPC model into the UI.Models UninstallInfo that callers receive.
                return new SuccessResult<UninstallInfo>(new UI.Models.UninstallInfo(uninstallInfo.Authentication));
            }

            // Expects a result that is not a success to implement IErrorResult, and carries its
            // Exception into a typed ErrorResult.
            return new ErrorResult<UninstallInfo>((response as IErrorResult).Exception);
        }

        public async Task<Result> MigrateToFalconAsync(string email, string password)
        {
            // Runs on a thread-pool thread, so the blocking service stops and process waits below
            // do not hold up the UI thread.
            return await Task.Run<SuccessResult>(() => {
                // The assembly location is a file path, so the first ".." drops the file name and
                // the second goes up one directory. For example, C:\A\B\Client.exe resolves to
                // C:\A.
                var assemblyLocationUpOne = Path.GetFullPath(Path.Combine(Assembly.GetExecutingAssembly().Location, @"..\.."));
                var peregrineServicePath = Path.Combine(assemblyLocationUpOne, Constants.SERVICE_RELATIVE_PATH);
                // The new service sits under FALCON_DIR_NAME beside the current install, at the
                // same relative path.
                var falconServicePath = Path.Combine(assemblyLocationUpOne, Constants.FALCON_DIR_NAME, Constants.SERVICE_RELATIVE_PATH);

                Logger.LogInfo("Peregrine Svc Path:" + peregrineServicePath);
                Logger.LogInfo("Falcon Svc Path:" + falconServicePath);

                //Stop manager service
                WindowsServiceUtils.StopService(Constants.MANAGER_SERVICE_NAME);
                //Kill notifier
                foreach (var process in Process.GetProcesses())
                {
                    // Kills every running process with the notifier name, not only the first one
                    // found.
                    if (process.ProcessName == Constants.NOTIFIER_PROCESS_NAME)
                        process.Kill();
                }
                //Uninstall peregrine service
                var uninstallPeregrineSvcProcess = System.Diagnostics.Process.Start(peregrineServicePath, "-u -falcon");
                Logger.LogInfo("Uninstall peregrine service started. waiting for exit...");
                // Waits so that the old service is fully uninstalled before the new one is
                // installed.
                uninstallPeregrineSvcProcess.WaitForExit();
                uninstallPeregrineSvcProcess.Close();
                Logger.LogInfo("Peregrine service uninstalled successfully");
                //Install falcon service
                var installFalconSvcProcess = System.Diagnostics.Process.Start(falconServicePath, "-i");
                Logger.LogInfo("Install falcon service started. waiting for exit...");
                // The manager service and notifier are started only after this install exits.
                installFalconSvcProcess.WaitForExit();
                installFalconSvcProcess.Close();
                Logger.LogInfo("Falcon service installed successfully");
                //Start manager service
                WindowsServiceUtils.StartService(Constants.MANAGER_SERVICE_NAME);
                //Launch notifier
                System.Diagnostics.Process.Start(Path.Combine(assemblyLocationUpOne, Constants.FALCON_DIR_NAME, Constants.NOTIFIER_RELATIVE_PATH));
                //Relaunch app with login parameters
                System.Diagnostics.Process.Start(Path.Combine(assemblyLocationUpOne, Constants.FALCON_DIR_NAME, Constants.CLIENT_RELATIVE_PATH), "-login -u\"" + email?.Replace("\"", "\\\"") + "\" -p" + AESCrypto.Encrypt(password));
                //Kill peregrine application
                Application.Current.Dispatcher.Invoke(() => { Application.Current.Shutdown(); });
                // Before this point, the client from the new directory was launched with -login.
                // The email is wrapped in quotes with any inner quote escaped, so it stays one
                // argument, and the password is AES-encrypted. Shutdown is invoked through the
                // Dispatcher because this code runs off the WPF UI thread.
                return new SuccessResult();

            });
        }

		public async Task<Result> LaunchUrlAsync(string url)
		{
            // Passes the URL to the service unchanged and returns its result.
            return await new LaunchUrlCommand(url).ExecuteAsync();
		}
    }
}
