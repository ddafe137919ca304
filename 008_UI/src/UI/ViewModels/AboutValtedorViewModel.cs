using System.Windows.Input;
using Valtedor.Commands;
using Valtedor.Interfaces;
using Valtedor.Mvvm;
using Valtedor.Service;
using Valtedor.Stores;

namespace UI.ViewModels
{
    /// <summary>
    /// The About page: the installed and latest versions from the settings store, when updates
    /// were last checked, the support contacts, and a way on to the update check.
    /// </summary>
    class AboutValtedorViewModel : ViewModelBase, INeedMenuVisibility, ISupportNavigateBack
    {
        public ValtedorSettingsStore ValtedorSettingsStore { get; }

        public ICommand NavigateCheckForUpdates { get; }

        public bool IsVisible => true;

        public bool CanGoBack => true;

        public AboutValtedorViewModel(ValtedorSettingsStore valtedorSettingsStore, INavigationService<UpdateCheckViewModel> updateCheckNavigationService)
        {
            ValtedorSettingsStore = valtedorSettingsStore;
            NavigateCheckForUpdates = new NavigateCommand<UpdateCheckViewModel>(updateCheckNavigationService);
        }
    }
}
