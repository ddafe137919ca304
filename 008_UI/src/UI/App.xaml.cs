using System;
using System.Collections.Generic;
using System.Windows;
using UI.Models;
using UI.ViewModels;
using Valtedor.Mvvm;
using Valtedor.Service;
using Valtedor.Stores;

namespace UI
{
    /// <summary>
    /// Reads how the program was launched, builds the stores, the service and the navigation
    /// between the view models, and shows the main window on the log-in page.
    /// </summary>
    public partial class App : Application
    {
        public static AppLaunchType AppLaunchType { get; private set; }

        private INavigationService<LoginViewModel> _loginNavigationService;

        /// <summary>
        /// "-migrate &lt;payload&gt;" from the older client, "-u" from the uninstaller, or the page
        /// name the notifier passes; anything else is a plain start.
        /// </summary>
        public static AppLaunchType ParseLaunchType(string[] args)
        {
            // Only the first argument decides; the rest, such as the migration payload, are
            // ignored here.
            if (args.Length == 0)
                return AppLaunchType.None;
            if (args[0] == "-migrate")
                return AppLaunchType.Migration;
            if (args[0] == "-u")
                return AppLaunchType.Uninstall;
            // Enum.TryParse is case-sensitive here and also accepts numbers, e.g. "3" gives
            // EnableParentMode. Migration and Uninstall are refused by name or number, so only
            // their flags select them.
            return Enum.TryParse(args[0], out AppLaunchType launchType) && launchType != AppLaunchType.Migration && launchType != AppLaunchType.Uninstall ? launchType : AppLaunchType.None;
        }

        /// <summary>
        /// async void: an exception after the await is raised on the dispatcher, not returned to a
        /// caller.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AppLaunchType = ParseLaunchType(e.Args);

            NavigationStore navigationStore = new NavigationStore();
            ValtedorSettingsStore settingsStore = new ValtedorSettingsStore();
            IValtedorService valtedorService = new ValtedorService(settingsStore);

            // Each factory creates a new view model when its service navigates, not at this point.
            INavigationService<T> Nav<T>(Func<T> create) where T : ViewModelBase => new NavigationService<T>(navigationStore, create);
            IParamNavigationService<P, T> ParamNav<P, T>(Func<P, T> create) where T : ViewModelBase => new ParamNavigationService<P, T>(navigationStore, create);

            // Declared first and filled below because the lambdas capture these variables and the
            // pages refer to each other in cycles (home → assignChild → home). A factory runs only
            // on navigation, by which time every variable is assigned, so the order below is free.
            // All must be set before the first Navigate.
            INavigationService<HomeViewModel> home = null;
            INavigationService<ReassignChildViewModel> reassignChild = null;
            INavigationService<ParentModeTimeSelectionViewModel> parentModeTimeSelection = null;
            INavigationService<ParentModeEnabledViewModel> parentModeEnabled = null;
            INavigationService<DisableFilterViewModel> disableFilter = null;
            INavigationService<AboutValtedorViewModel> aboutValtedor = null;
            INavigationService<UpdateCheckViewModel> updateCheck = null;
            INavigationService<ForgotPasswordViewModel> forgotPassword = null;
            INavigationService<DataDisclosureAgreementViewModel> dataDisclosure = null;
            INavigationService<AntivirusConflictViewModel> antivirusConflict = null;
            INavigationService<DeviceSetupViewModel> deviceSetup = null;
            INavigationService<SetupProgressViewModel> setupProgress = null;
            INavigationService<SetupSuccessViewModel> setupSuccess = null;
            INavigationService<DeviceLimitReachedViewModel> deviceLimitReached = null;
            IParamNavigationService<string, ResetPasswordEmailSentViewModel> resetPasswordEmailSent = null;
            IParamNavigationService<string, DeviceSetupViewModel> deviceSetupAfterAssign = null;
            IParamNavigationService<string, SetupFailedViewModel> setupFailed = null;
            IParamNavigationService<AssignChildViewModel.Params, AssignChildViewModel> assignChild = null;
            IParamNavigationService<AssignChildViewModel.Params, AddChildViewModel> addChild = null;

            // Dialogs refer to no page, so they can be built first.
            var standardAccountInfoDialog = new DialogNavigationService<StandardAccountInfoDialogViewModel>(() => new StandardAccountInfoDialogViewModel());
            var adminAccountWarningDialog = new DialogNavigationService<AdminAccountWarningDialogViewModel>(() => new AdminAccountWarningDialogViewModel());
            var parentModeFilterDisabledDialog = new DialogNavigationService<ParentModeFilterDisabledDialogViewModel>(() => new ParentModeFilterDisabledDialogViewModel());
            var assignChildConfirmationDialog = new ParamDialogNavigationService<WindowsAccount, AssignChildConfirmationDialogViewModel>(account => new AssignChildConfirmationDialogViewModel(account));
            var disableFilterConfirmDialog = new ParamDialogNavigationService<List<WindowsAccount>, DisableFilterConfirmDialogViewModel>(accounts => new DisableFilterConfirmDialogViewModel(accounts));
            var falconMigrationDialog = new ParamDialogNavigationService<FalconMigrationDialogViewModel.Params, FalconMigrationDialogViewModel>(parameters => new FalconMigrationDialogViewModel(parameters, valtedorService));

            home = Nav(() => new HomeViewModel(settingsStore, assignChild));
            reassignChild = Nav(() => new ReassignChildViewModel(settingsStore, assignChild));
            parentModeTimeSelection = Nav(() => new ParentModeTimeSelectionViewModel(settingsStore, valtedorService, parentModeFilterDisabledDialog, parentModeEnabled));
            parentModeEnabled = Nav(() => new ParentModeEnabledViewModel(settingsStore, valtedorService, home));
            disableFilter = Nav(() => new DisableFilterViewModel(settingsStore, valtedorService, disableFilterConfirmDialog, home));
            aboutValtedor = Nav(() => new AboutValtedorViewModel(settingsStore, updateCheck));
            updateCheck = Nav(() => new UpdateCheckViewModel(settingsStore, valtedorService));
            _loginNavigationService = Nav(() => new LoginViewModel(settingsStore, forgotPassword, dataDisclosure, home, parentModeEnabled, parentModeTimeSelection,
                reassignChild, aboutValtedor, updateCheck, falconMigrationDialog, valtedorService));
            forgotPassword = Nav(() => new ForgotPasswordViewModel(valtedorService, resetPasswordEmailSent));
            resetPasswordEmailSent = ParamNav<string, ResetPasswordEmailSentViewModel>(email => new ResetPasswordEmailSentViewModel(email, _loginNavigationService));
            dataDisclosure = Nav(() => new DataDisclosureAgreementViewModel(antivirusConflict));
            antivirusConflict = Nav(() => new AntivirusConflictViewModel(deviceSetup));
            // A null sid gives the plain setup page, while deviceSetupAfterAssign passes a sid.
            deviceSetup = Nav(() => new DeviceSetupViewModel(settingsStore, standardAccountInfoDialog, adminAccountWarningDialog, assignChild, setupProgress, null));
            deviceSetupAfterAssign = ParamNav<string, DeviceSetupViewModel>(sid => new DeviceSetupViewModel(settingsStore, standardAccountInfoDialog, adminAccountWarningDialog, assignChild, setupProgress, sid));
            assignChild = ParamNav<AssignChildViewModel.Params, AssignChildViewModel>(parameters => new AssignChildViewModel(parameters, settingsStore, valtedorService,
                assignChildConfirmationDialog, addChild, home, deviceSetupAfterAssign));
            addChild = ParamNav<AssignChildViewModel.Params, AddChildViewModel>(parameters => new AddChildViewModel(parameters, navigationStore, valtedorService, assignChild));
            setupProgress = Nav(() => new SetupProgressViewModel(valtedorService, setupFailed, setupSuccess, deviceLimitReached));
            setupSuccess = Nav(() => new SetupSuccessViewModel(home));
            setupFailed = ParamNav<string, SetupFailedViewModel>(message => new SetupFailedViewModel(message, _loginNavigationService));
            deviceLimitReached = Nav(() => new DeviceLimitReachedViewModel(valtedorService, _loginNavigationService));

            MainViewModel mainViewModel = new MainViewModel(navigationStore, settingsStore, valtedorService, home, reassignChild,
                parentModeTimeSelection, parentModeEnabled, disableFilter, aboutValtedor, updateCheck, _loginNavigationService);
            // The window is shown before the uninstall check, so it is up while the service is
            // awaited.
            MainWindow = new MainWindow { DataContext = mainViewModel };
            MainWindow.Show();

            // The uninstaller needs the parent's sign-in only when the service asks for it.
            if (AppLaunchType == AppLaunchType.Uninstall)
            {
                // A failed call falls through to the log-in page, so sign-in is then required.
                var uninstallInfo = await valtedorService.GetUninstallInfoAsync();
                if (uninstallInfo.Success && !uninstallInfo.Data.Authentication)
                {
                    // Exits with code 0 and no log-in page when no authentication is needed.
                    Shutdown(0);
                    return;
                }
            }
            _loginNavigationService.Navigate();
        }

        /// <summary>
        /// After five minutes without navigation the parent signs in again.
        /// </summary>
        public void OnSessionExpired()
        {
            // Goes to the log-in page from whichever page is current.
            _loginNavigationService.Navigate();
        }
    }
}
