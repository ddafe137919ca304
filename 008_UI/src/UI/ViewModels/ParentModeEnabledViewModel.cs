/*
 * Backs the screen shown while parent mode is on. It exposes the settings store for binding and a
 * disable command. That command asks the service to end parent mode and navigates back to the home
 * screen only if the call succeeds.
 */
using Valtedor.Commands;
using Valtedor.Interfaces;
using Valtedor.Mvvm;
using Valtedor.Service;
using Valtedor.Stores;

namespace UI.ViewModels
{
    class ParentModeEnabledViewModel : ViewModelBase, INeedMenuVisibility
    {
        private DelegateCommand _disableCommand;
        private readonly IValtedorService _valtedorService;
        private readonly INavigationService<HomeViewModel> _homeNavigationService;

        public ValtedorSettingsStore ValtedorSettingsStore { get; }
        public bool IsVisible => true;
        public DelegateCommand DisableCommand => _disableCommand ?? (_disableCommand = new DelegateCommand(ExecuteDisableCommand));

        public ParentModeEnabledViewModel(ValtedorSettingsStore valtedorSettingsStore, IValtedorService valtedorService, INavigationService<HomeViewModel> homeNavigationService)
        {
            ValtedorSettingsStore = valtedorSettingsStore;
            _valtedorService = valtedorService;
            _homeNavigationService = homeNavigationService;
        }

        private async void ExecuteDisableCommand()
        {
            // On a failed result the screen does not change and no message is shown.
            if ((await _valtedorService.DisableParentModeAsync()).Success)
            {
                _homeNavigationService.Navigate();
            }
        }
    }
}
