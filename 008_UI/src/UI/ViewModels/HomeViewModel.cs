/*
 * Shows the Windows accounts from the shared settings store and turns a list selection into
 * navigation. When SelectedWindowsAccount is set to an account, it navigates to the assign-child
 * screen with that account's SID and its own type name. It then clears the selection.
 */
using Valtedor.Interfaces;
using Valtedor.Mvvm;
using Valtedor.Service;
using Valtedor.Stores;
using System.Collections.Generic;
using System.ComponentModel;
using UI.Models;

namespace UI.ViewModels
{
    class HomeViewModel : ViewModelBase, INeedMenuVisibility
    {
        private WindowsAccount selectedWindowsAccount;
        private readonly IParamNavigationService<AssignChildViewModel.Params, AssignChildViewModel> assignChildNavigationService;

        public IEnumerable<WindowsAccount> WindowsAccounts { get; }
        public bool IsVisible => true;
        public WindowsAccount SelectedWindowsAccount
        {
            get => selectedWindowsAccount;
            set => SetProperty(ref selectedWindowsAccount, value);
        }

        public HomeViewModel(ValtedorSettingsStore valtedorSettingsStore, IParamNavigationService<AssignChildViewModel.Params, AssignChildViewModel> assignChildNavigationService)
        {
            WindowsAccounts = valtedorSettingsStore.WindowsAccounts;
            this.assignChildNavigationService = assignChildNavigationService;
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            // Setting the selection back to null below re-enters this method, and the null check
            // makes that second pass do nothing.
            if (args.PropertyName == nameof(SelectedWindowsAccount) && SelectedWindowsAccount != null)
            {
                OnWindowsAccountSelected(SelectedWindowsAccount);
                // Clearing the selection means picking the same account again counts as a new
                // change.
                SelectedWindowsAccount = null;
            }
        }

        private void OnWindowsAccountSelected(WindowsAccount windowsAccount)
        {
            // This reads SelectedWindowsAccount rather than the parameter, which works only
            // because the call runs before the selection is cleared.
            assignChildNavigationService.Navigate(new AssignChildViewModel.Params
            {
                AccountSID = SelectedWindowsAccount.SID,
                NavigatedFrom = GetType().Name
            });
        }
    }
}
