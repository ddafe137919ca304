/*
 * Drives the login screen. It checks the entered email and password, calls the service's
 * LoginAsync, and then picks the next screen from the login result, the stored device settings and
 * how the app was launched. The constructor clears stored settings first. On a Migration launch
 * not yet marked as migrated, it fills the credentials from an encrypted command-line argument and
 * starts login by itself. ExecuteLoginCommand serves both the LoginCommand binding and that
 * automatic path, and LoginProgress keeps a second attempt from starting while one is still
 * running. A failure with API code 108 opens a migration dialog instead of showing an error text.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Valtedor.Commands;
using Valtedor.Results;
using Valtedor.Service;
using Valtedor.Stores;
using Valtedor.Mvvm;
using Valtedor.Utils;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;
using UI.Models;
using TelroTor;
using Logger = Valtedor.Utils.Logger;

namespace UI.ViewModels
{
    internal class LoginViewModel : InputValidationViewModelBase
    {
        private readonly ValtedorSettingsStore _valtedorSettingsStore;
        private readonly INavigationService<DataDisclosureAgreementViewModel> _dataDisclosureNavigationService;
        private readonly INavigationService<HomeViewModel> _homeNavigationService;
        private readonly INavigationService<ParentModeEnabledViewModel> _parentModeNavigationService;
        private readonly INavigationService<ParentModeTimeSelectionViewModel> _parentModeTimeSelectionNavigationService;
        private readonly INavigationService<ReassignChildViewModel> _reassignChildNavigationService;
        private readonly INavigationService<AboutValtedorViewModel> _aboutValtedorNavigationService;
        private readonly INavigationService<UpdateCheckViewModel> _updateCheckNavigationService;
        private readonly IParamDialogNavigationService<FalconMigrationDialogViewModel.Params, FalconMigrationDialogViewModel> _falconDialogNavigationService;
        private readonly IValtedorService _valtedorService;

        private string _email;
        /// <summary>
        /// ExecuteLoginCommand validates only Email through these attributes. Both share one
        /// message, so an empty address and a malformed one show the same text.
        /// </summary>
        [Required(ErrorMessage = "Enter valid email")]
        [EmailAddress(ErrorMessage = "Enter valid email")]
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private string _password;
        /// <summary>
        /// An empty Password is also caught by the explicit empty-field check in
        /// ExecuteLoginCommand, which sets its own error message.
        /// </summary>
        [Required]
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        private string _errorMessage;
        public string ErrorMessage 
        { 
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        /// <summary>
        /// True while a LoginAsync call is pending. ExecuteLoginCommand returns early while it is
        /// set, so repeated clicks or the automatic migration login do not start overlapping
        /// requests.
        /// </summary>
        private bool _loginProgress;
        public bool LoginProgress
        {
            get => _loginProgress;
            set => SetProperty(ref _loginProgress, value);
        }

        private string title;
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        /// <summary>
        /// Created on first access and then reused, so every binding gets the same command
        /// instance.
        /// </summary>
        private DelegateCommand _loginCommand;
        public DelegateCommand LoginCommand =>
            _loginCommand ??= new DelegateCommand(ExecuteLoginCommand);

        public ICommand NavigateForgotPasswordCommand { get; }

        public LoginViewModel(ValtedorSettingsStore valtedorSettingsStore,
            INavigationService<ForgotPasswordViewModel> forgotPasswordNavigationService,
            INavigationService<DataDisclosureAgreementViewModel> dataDisclosureNavigationService,
            INavigationService<HomeViewModel> homeNavigationService,
            INavigationService<ParentModeEnabledViewModel> parentModeNavigationService,
            INavigationService<ParentModeTimeSelectionViewModel> parentModeTimeSelectionNavigationService,
            INavigationService<ReassignChildViewModel> reassignChildNavigationService,
            INavigationService<AboutValtedorViewModel> aboutValtedorNavigationService,
            INavigationService<UpdateCheckViewModel> updateCheckNavigationService,
            IParamDialogNavigationService<FalconMigrationDialogViewModel.Params, FalconMigrationDialogViewModel> falconDialogNavigationService,
            IValtedorService valtedorService)
        {
            // Runs before anything else, so the IsDeviceRegistered and ParentMode values read
            // after login are not left over from before this screen was built.
            valtedorSettingsStore.ClearSettings();

            NavigateForgotPasswordCommand = new NavigateCommand<ForgotPasswordViewModel>(forgotPasswordNavigationService);
            _valtedorSettingsStore = valtedorSettingsStore;
            _dataDisclosureNavigationService = dataDisclosureNavigationService;
            _homeNavigationService = homeNavigationService;
            _parentModeNavigationService = parentModeNavigationService;
            _parentModeTimeSelectionNavigationService = parentModeTimeSelectionNavigationService;
            _reassignChildNavigationService = reassignChildNavigationService;
            _aboutValtedorNavigationService = aboutValtedorNavigationService;
            _updateCheckNavigationService = updateCheckNavigationService;
            _falconDialogNavigationService = falconDialogNavigationService;
            _valtedorService = valtedorService;
            Logger.LogInfo("Migrated:" + Environment.GetEnvironmentVariable("migrated"));
            // The "migrated" environment variable works as a one-time guard: automatic login runs
            // only on a Migration launch while that variable is unset or empty.
            if (App.AppLaunchType == AppLaunchType.Migration && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("migrated")))
            {
                // The command-line argument at index 2 is decrypted and parsed as MigrationParams
                // JSON. The password inside it is encrypted again and is decrypted on its own two
                // lines below.
                var migrationParams = JsonSerializer.Deserialize<MigrationParams>(AESCrypto.Decrypt(Environment.GetCommandLineArgs()[2]), IPCService.Instance.JsonOptions);
                Email = migrationParams.User.Email;
                Password = AESCrypto.Decrypt(migrationParams.User.Password);
                Analytics.TrackEvent("PeregrineMigration");
                // Uses the same path as the login button. The method is async void, so the
                // constructor carries on once the first await is reached, and any navigation
                // happens later.
                ExecuteLoginCommand();
            }

            // Only the Uninstall launch gets its own heading; every other launch type gets the
            // normal login title.
            if (App.AppLaunchType == AppLaunchType.Uninstall)
            {
                Title = Resources.Strings.Strings.Login_LoginToUninstall;
            }
            else
            {
                Title = Resources.Strings.Strings.Login_Login;
            }
        }

        private async void ExecuteLoginCommand()
        {
            // Cleared before validation so an error from the previous attempt is not shown with a
            // new one.
            ErrorMessage = string.Empty;
            if (!Validate(nameof(Email), Email))
            {
                return;
            }

            if (LoginProgress)
            {
                return;
            }

            if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
            {
                ErrorMessage = Resources.Strings.Strings.Login_Empty_Fields_Error;
                return;
            }

            LoginProgress = true;

            var loginResult = await _valtedorService.LoginAsync(Email, Password);
            if (loginResult.Success)
            {
                // Later App Center telemetry is tagged with the email as user id, and only after a
                // successful login.
                AppCenter.SetUserId(Email);
                if (App.AppLaunchType == AppLaunchType.Uninstall)
                {
                    Analytics.TrackEvent("Uninstall");
                    // On an Uninstall launch a successful login ends the app with exit code 0.
                    // Returning here also skips the LoginProgress reset, because the app is
                    // shutting down.
                    Application.Current.Shutdown(0);
                    return;
                }
                else if (_valtedorSettingsStore.IsDeviceRegistered)
                {
                    // Active parent mode takes priority over the launch type. For example, an
                    // AboutValtedor launch still goes to the parent-mode screen.
                    if (_valtedorSettingsStore.ParentMode.Active)
                    {
                        _parentModeNavigationService.Navigate();
                    }
                    else
                    {
                        // Home is navigated to first, then a screen chosen by launch type right
                        // after it. Launch types not listed in the switch stay on Home.
                        _homeNavigationService.Navigate();

                        switch (App.AppLaunchType)
                        {
                            case AppLaunchType.EnableParentMode:
                                _parentModeTimeSelectionNavigationService.Navigate();
                                break;
                            case AppLaunchType.ReassignChildUser:
                                _reassignChildNavigationService.Navigate();
                                break;
                            case AppLaunchType.AboutValtedor:
                                _aboutValtedorNavigationService.Navigate();
                                break;
                            case AppLaunchType.CheckUpdates:
                                _updateCheckNavigationService.Navigate();
                                break;
                        }
                    }
                }
                else
                {
                    // An unregistered device goes to the data disclosure screen whatever the
                    // launch type.
                    _dataDisclosureNavigationService.Navigate();
                }
            }
            else
            {
                // A failed result that is not an IErrorResult sets no ErrorMessage, so the user
                // sees no text.
                if (loginResult is IErrorResult errorResult)
                {
                    // API error code 108 shows the migration dialog with the typed credentials
                    // instead of an error message, and the dialog is awaited before the progress
                    // flag is reset.
                    if (errorResult.Exception is ApiException apiException && apiException.Code == 108)
                    {
                        Logger.LogInfo($"User account is associated with falcon.");
                        await _falconDialogNavigationService.Show(new FalconMigrationDialogViewModel.Params
                        {
                            Username = Email,
                            Password = Password
                        });
                    }
                    else
                    {
                        ErrorMessage = errorResult.Message;
                    }
                }
            }

            // Reached after successful navigation and after failure handling alike, so a new
            // attempt is accepted again.
            LoginProgress = false;
        }
    }
}
