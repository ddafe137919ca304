/*
 * Lets the user pick one Windows account from the shared settings store. On Continue, it navigates
 * to the assign-child screen with that account's SID and this view model's type name as the
 * origin. Unlike the home screen, selecting an account does not navigate by itself; the choice
 * waits for the command.
 */
using Valtedor.Commands;
using Valtedor.Interfaces;
using Valtedor.Mvvm;
using Valtedor.Service;
using Valtedor.Stores;
using System.Collections.Generic;
using UI.Models;

namespace UI.ViewModels
{
    class ReassignChildViewModel : ViewModelBase, INeedMenuVisibility, ISupportNavigateBack
    {
        private readonly IParamNavigationService<AssignChildViewModel.Params, AssignChildViewModel> _assignChildNavigationService;
        private DelegateCommand _continueCommand;
        private WindowsAccount _selectedWindowsAccount;

        public bool IsVisible => true;
        /// <summary>
        /// Taken from the settings store as is, the same source the home screen lists.
        /// </summary>
        public IEnumerable<WindowsAccount> WindowsAccounts { get; }
        public WindowsAccount SelectedWindowsAccount
        {
            get => _selectedWindowsAccount;
            set => SetProperty(ref _selectedWindowsAccount, value);
        }
        public DelegateCommand ContinueCommand => _continueCommand ?? (_continueCommand = new DelegateCommand(ExecuteContinueCommand));
        public bool CanGoBack => true;

        public ReassignChildViewModel(ValtedorSettingsStore valtedorSettingsStore, IParamNavigationService<AssignChildViewModel.Params, AssignChildViewModel> assignChildNavigationService)
        {
            WindowsAccounts = valtedorSettingsStore.WindowsAccounts;
            _assignChildNavigationService = assignChildNavigationService;
        }

        private void ExecuteContinueCommand()
        {
            // SelectedWindowsAccount is read when the command runs, so the last selection made is
            // the one passed on.
            _assignChildNavigationService.Navigate(new AssignChildViewModel.Params
            {
                AccountSID = SelectedWindowsAccount.SID,
                NavigatedFrom = GetType().Name
            });
        }
    }
}
