/*
 * Lets the user choose a child profile to assign to one Windows account, named by the SID in
 * Params. The account and the profiles are read live from the settings store, whose change events
 * are re-raised as this model's own so bindings refresh. Continue first shows a confirmation
 * dialog for the proposed mapping, then asks the service to map the profile. On success it returns
 * to device setup or home, depending on which screen opened this one. The event subscription is
 * removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Valtedor.Interfaces;
using Valtedor.Mvvm;
using Valtedor.Results;
using Valtedor.Service;
using Valtedor.Stores;
using UI.Models;
using static UI.Models.WindowsAccount;
using Valtedor.Commands;
using DelegateCommand = Valtedor.Commands.DelegateCommand;
using Child = UI.Models.Child;

namespace UI.ViewModels
{
    internal class AssignChildViewModel : ViewModelBase, INeedMenuVisibility, ISupportNavigateBack
    {
        /// <summary>
        /// Passed between device setup, this screen and add-child so that the same account and
        /// origin survive the round trip.
        /// </summary>
        public class Params
        {
            public string AccountSID { get; set; }
            /// <summary>
            /// Holds the name of the opening view model's type. Device setup sets it with
            /// GetType().Name, which is compared against the literal and nameof values below.
            /// </summary>
            public string NavigatedFrom { get; set; }
        }

        private Child _selectedChild;
        private readonly Params _parameters;

        /// <summary>
        /// False only when opened from device setup, so the menu stays hidden during the setup
        /// flow.
        /// </summary>
        public bool IsVisible => _parameters.NavigatedFrom != "DeviceSetupViewModel";
        /// <summary>
        /// Looked up again on every read. It is null when no account in the store has the given
        /// SID.
        /// </summary>
        public WindowsAccount WindowsAccount => settingsStore.WindowsAccounts.FirstOrDefault(acc => acc.SID == _parameters.AccountSID);

        /// <summary>
        /// Sorted by name on each read, so a ChildProfiles change notification yields a freshly
        /// ordered list.
        /// </summary>
        public IEnumerable<Child> ChildProfiles => settingsStore.ChildProfiles.OrderBy(child =>child.Name);

        public Child SelectedChild
        {
            get => _selectedChild;
            set => SetProperty(ref _selectedChild, value);
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        private bool loading;
        public bool Loading
        {
            get => loading;
            set => SetProperty(ref loading, value);
        }

        private readonly ValtedorSettingsStore settingsStore;
        private readonly IValtedorService _valtedorService;
        private readonly IParamDialogNavigationService<WindowsAccount, AssignChildConfirmationDialogViewModel> _confirmDialogNavigationService;
        private readonly IParamNavigationService<Params, AddChildViewModel> _addChildNavigationService;
        private readonly INavigationService<HomeViewModel> _homeNavigationService;
        private readonly IParamNavigationService<string, DeviceSetupViewModel> _deviceSetupNavigationService;

        private DelegateCommand _continueCommand;
        public DelegateCommand ContinueCommand => _continueCommand ?? (_continueCommand = new DelegateCommand(ExecuteContinueCommand));

        private DelegateCommand _addCommand;
        public DelegateCommand AddChildCommand => _addCommand ?? (_addCommand = new DelegateCommand(ExecuteAddChildCommand));


        public bool CanGoBack => true;

        public AssignChildViewModel(Params parameters,
            ValtedorSettingsStore settingsStore,
            IValtedorService valtedorService,
            IParamDialogNavigationService<WindowsAccount, AssignChildConfirmationDialogViewModel> confirmDialogNavigationService,
            IParamNavigationService<Params, AddChildViewModel> addChildNavigationService,
            INavigationService<HomeViewModel> homeNavigationService,
            IParamNavigationService<string, DeviceSetupViewModel> deviceSetupNavigationService)
        {
            _parameters = parameters;
            _valtedorService = valtedorService;
            _confirmDialogNavigationService = confirmDialogNavigationService;
            _addChildNavigationService = addChildNavigationService;
            _homeNavigationService = homeNavigationService;
            _deviceSetupNavigationService = deviceSetupNavigationService;
            this.settingsStore = settingsStore;
            settingsStore.PropertyChanged += SettingsStorePropertyChanged;
        }

        /// <summary>
        /// Forwards the store's change events under this model's property names. Without this, the
        /// bound list and the account would not refresh after the store updates.
        /// </summary>
        private void SettingsStorePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(settingsStore.ChildProfiles))
            {
                RaisePropertyChanged(nameof(ChildProfiles));
            }
            if (e.PropertyName == nameof(settingsStore.WindowsAccounts))
            {
                RaisePropertyChanged(nameof(WindowsAccount));
            }
        }

        /// <summary>
        /// Loading doubles as the re-entry guard and is cleared on every return path of the flow.
        /// </summary>
        private async void ExecuteContinueCommand()
        {
            ErrorMessage = string.Empty;

            // Nothing is assigned until a child profile is selected in the list.
            if (Loading || SelectedChild == null)
            {
                return;
            }

            Loading = true;

            // Builds a separate account object carrying the selected child, only for the
            // confirmation dialog to display. The stored account is not modified here.
            var newWinAcc = new WindowsAccount(WindowsAccount.SID, WindowsAccount.Name, WindowsAccount.AccountType, SelectedChild);
            var winAccMapped = await _confirmDialogNavigationService.Show(newWinAcc);
            // A failed dialog result means the user declined, so nothing is sent to the service.
            if (winAccMapped.Failure)
            {
                Loading = false;
                return;
            }

            Result mapResult = await _valtedorService.MapChildProfileForWindowsAccountAsync(WindowsAccount.SID, SelectedChild.UUID);
            if (mapResult.Success)
            {
                // Returning to device setup with the SID lets that screen show which account was
                // just assigned.
                if (_parameters.NavigatedFrom == nameof(DeviceSetupViewModel))
                {
                    _deviceSetupNavigationService.Navigate(WindowsAccount.SID);
                }
                else
                {
                    _homeNavigationService.Navigate();
                }
            }
            else if (mapResult is IErrorResult errorResult)
            {
                ErrorMessage = errorResult.Message;
            }
            else
            {
                // Covers a failed result that carries no error message.
                ErrorMessage = "Something went wrong. Try Again";
            }

            Loading = false;
        }

        private void ExecuteAddChildCommand()
        {
            // Hands over the same parameters so add-child can come back here for the same account
            // and origin.
            _addChildNavigationService.Navigate(_parameters);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribing stops the long-lived store from keeping this view model alive and
            // calling it after disposal.
            settingsStore.PropertyChanged -= SettingsStorePropertyChanged;
        }
    }
}
