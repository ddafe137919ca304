/*
 * Exposes one command that navigates to the device setup screen, built from the injected
 * navigation service.
 */
using Valtedor.Commands;
using Valtedor.Mvvm;
using Valtedor.Service;
using System.Windows.Input;

namespace UI.ViewModels
{
    internal class AntivirusConflictViewModel : ViewModelBase
    {
        public ICommand NavigateDeviceSetupCommand { get; }

        public AntivirusConflictViewModel(INavigationService<DeviceSetupViewModel> navigateDeviceSetupCommand)
        {
            NavigateDeviceSetupCommand = new NavigateCommand<DeviceSetupViewModel>(navigateDeviceSetupCommand);
        }
    }
}
