/*
 * Lets the user pick child accounts and turn their filter off. Each click on an account toggles it
 * in a selection set. The disable command first shows a confirmation dialog listing the selected
 * accounts. It then sends their SIDs to the service and returns to the home screen only if that
 * call succeeds. The account list comes from the shared settings store.
 */
using Valtedor.Commands;
using Valtedor.Interfaces;
using Valtedor.Mvvm;
using Valtedor.Service;
using Valtedor.Stores;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UI.Models;

namespace UI.ViewModels
{
    class DisableFilterViewModel : ViewModelBase, INeedMenuVisibility, ISupportNavigateBack
    {
        private readonly IValtedorService _valtedorService;
        private readonly IParamDialogNavigationService<List<WindowsAccount>, DisableFilterConfirmDialogViewModel> dialogNavigationService;
        private readonly INavigationService<HomeViewModel> _homeNavigationService;
        private DelegateCommand<WindowsAccount> _selectionChanged;
        private DelegateCommand _disableFilterCommand;
        /// <summary>
        /// Items are kept in click order, which is also the order of names in the confirmation
        /// dialog.
        /// </summary>
        private readonly ObservableCollection<WindowsAccount> _selectedAccounts = new ObservableCollection<WindowsAccount>();
        public IEnumerable<WindowsAccount> WindowsAccounts { get; }
        public IEnumerable<WindowsAccount> SelectedAccounts => _selectedAccounts;
        public bool IsVisible => true;
        /// <summary>
        /// An account can be toggled only if it has a ValtedorChildProfile, so accounts without one
        /// stay unselectable.
        /// </summary>
        public DelegateCommand<WindowsAccount> SelectionChangedCommand => _selectionChanged ??
            (_selectionChanged = new DelegateCommand<WindowsAccount>(ExecuteSelectionChanged, (windowsAccount) => windowsAccount.ValtedorChildProfile != null));
        public DelegateCommand DisableFilterCommand => _disableFilterCommand ?? (_disableFilterCommand = new DelegateCommand(ExecuteDisableFilterCommand));
        public bool CanGoBack => true;

        public DisableFilterViewModel(ValtedorSettingsStore valtedorSettingsStore, IValtedorService valtedorService, IParamDialogNavigationService<List<WindowsAccount>, DisableFilterConfirmDialogViewModel> dialogNavigationService, INavigationService<HomeViewModel> homeNavigationService)
        {
            WindowsAccounts = valtedorSettingsStore.WindowsAccounts;
            _valtedorService = valtedorService;
            this.dialogNavigationService = dialogNavigationService;
            _homeNavigationService = homeNavigationService;
        }

        private void ExecuteSelectionChanged(WindowsAccount windowsAccount)
        {
            if (_selectedAccounts.Contains(windowsAccount))
            {
                _selectedAccounts.Remove(windowsAccount);
            }
            else
            {
                _selectedAccounts.Add(windowsAccount);
            }
            // The collection object never changes, so the property is raised again to refresh
            // bindings that read SelectedAccounts as a whole rather than its items.
            RaisePropertyChanged(nameof(SelectedAccounts));
        }

        private async void ExecuteDisableFilterCommand()
        {
            // If the dialog reports Failure, nothing is sent and the screen stays as it is.
            if ((await dialogNavigationService.Show(SelectedAccounts.ToList())).Failure)
            {
                return;
            }
            // When the call fails, the view stays here and the selection is kept.
            if ((await _valtedorService.DisableFilterForUsers(SelectedAccounts.Select((acc) => acc.SID).ToList())).Success)
            {
                _homeNavigationService.Navigate();
            }
        }
    }
}
