/*
 * Presents the machine's Windows accounts during setup so one can be chosen for a child profile
 * assignment. The accounts, the user and the derived flags are read from the settings store once,
 * at construction; the class does not listen for later store changes. Continue warns first when
 * the chosen account is an administrator, then opens assign-child for that account, tagged with
 * this type's name. After an assignment, assign-child navigates back here with the account's SID,
 * which fills LastAssignedWindowsAccount. CompleteSetupCommand moves on to the setup progress
 * screen.
 */
using Valtedor.Commands;
using Valtedor.Mvvm;
using Valtedor.Service;
using Valtedor.Stores;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using UI.Models;
using static UI.Models.WindowsAccount;
using DelegateCommand = Valtedor.Commands.DelegateCommand;

namespace UI.ViewModels
{
    class DeviceSetupViewModel : ViewModelBase
    {
        private readonly ValtedorSettingsStore _settingsStore;
        private readonly IDialogNavigationService<StandardAccountInfoDialogViewModel> _standardAccountInfoDialogNavigationService;
        private readonly IDialogNavigationService<AdminAccountWarningDialogViewModel> _adminAccountWarningDialog;
        private readonly IParamNavigationService<AssignChildViewModel.Params, AssignChildViewModel> _assignChildNavigationService;

        private bool _canSetup;
        private DelegateCommand _navigateStandardAccountInfo;
        private DelegateCommand _continueCommand;
        private WindowsAccount _selectedWindowsAccount;
        private WindowsAccount lastAssignedWindowsAccount;
        private User user;

        public IEnumerable<WindowsAccount> WindowsAccounts { get; }

        public bool CanSetup
        {
            get => _canSetup;
            set => SetProperty(ref _canSetup, value);
        }

        public User User
        {
            get => user;
            set => SetProperty(ref user, value);
        }

        public WindowsAccount LastAssignedWindowsAccount
        {
            get => lastAssignedWindowsAccount;
            set => SetProperty(ref lastAssignedWindowsAccount, value);
        }

        public DelegateCommand NavigateStandardAccountInfo => _navigateStandardAccountInfo ?? (_navigateStandardAccountInfo = new DelegateCommand(ExecuteNavigateStandardAccountInfo));

        public DelegateCommand ContinueCommand => _continueCommand ?? (_continueCommand = new DelegateCommand(ExecuteContinueCommand));

        public ICommand CompleteSetupCommand { get; }

        public WindowsAccount SelectedWindowsAccount
        {
            get => _selectedWindowsAccount;
            set => SetProperty(ref _selectedWindowsAccount, value);
        }

        public DeviceSetupViewModel(ValtedorSettingsStore settingsStore,
                                    IDialogNavigationService<StandardAccountInfoDialogViewModel> dialogNavigationService,
                                    IDialogNavigationService<AdminAccountWarningDialogViewModel> adminAccountWarningDialog,                                    
                                    IParamNavigationService<AssignChildViewModel.Params, AssignChildViewModel> assignChildNavigationService,
                                    INavigationService<SetupProgressViewModel> setupProgressNavigationService,
                                    string lastSetupAccountSID)
        {
            WindowsAccounts = settingsStore.WindowsAccounts;
            User = settingsStore.User;

            // Setup can be completed once at least one account has a child profile attached.
            CanSetup = WindowsAccounts.Any(account => account.ValtedorChildProfile != null);

            // Pre-selects the first standard account that still lacks a child profile. It is null
            // when every standard account is assigned or none exists.
            SelectedWindowsAccount = WindowsAccounts.Where(account => account.AccountType == WindowsAccount.WindowsAccountType.Standard)
                                                    .FirstOrDefault(acc => (acc.ValtedorChildProfile == null));

            // Null on the first visit. When assign-child returns here it passes the SID it just
            // mapped, and an unknown SID leaves this property null.
            if (lastSetupAccountSID != null)
            {
                LastAssignedWindowsAccount = WindowsAccounts.FirstOrDefault(acc => acc.SID == lastSetupAccountSID);
            }
                
            _settingsStore = settingsStore;

            _standardAccountInfoDialogNavigationService = dialogNavigationService;
            _adminAccountWarningDialog = adminAccountWarningDialog;
            _assignChildNavigationService = assignChildNavigationService;

            CompleteSetupCommand = new NavigateCommand<SetupProgressViewModel>(setupProgressNavigationService);
        }
        /// <summary>
        /// Only shows the information dialog; its result is not used.
        /// </summary>
        private void ExecuteNavigateStandardAccountInfo()
        {
            _standardAccountInfoDialogNavigationService.Show();
        }

        private async void ExecuteContinueCommand()
        {
            // With no account selected there is nothing to assign.
            if (SelectedWindowsAccount == null)
            {
                return;
            }
            // Administrator accounts need confirmation in the warning dialog. A failed result
            // cancels the navigation.
            if (SelectedWindowsAccount.AccountType == WindowsAccount.WindowsAccountType.Administrator)
            {
                var adminWarning = await _adminAccountWarningDialog.Show();
                if (adminWarning.Failure)
                {
                    return;
                }
            }
            // GetType().Name yields "DeviceSetupViewModel", which assign-child compares against to
            // hide its menu and to route back here after mapping.
            _assignChildNavigationService.Navigate(new AssignChildViewModel.Params { AccountSID = SelectedWindowsAccount.SID, NavigatedFrom = GetType().Name });
        }
    }
}
