/*
 * Backs the device-limit screen with two actions. One is a command that returns to the login
 * screen. The other is a command that asks the service to open the subscription-management URL,
 * which is read from application resources.
 */
using Valtedor.Commands;
using Valtedor.Mvvm;
using Valtedor.Service;
using Valtedor.Utils;

namespace UI.ViewModels
{
    class DeviceLimitReachedViewModel : ViewModelBase
    {
        private readonly IValtedorService _valtedorService;
        private DelegateCommand _manageSubscriptionCommand;
        public NavigateCommand<LoginViewModel> NavigateLogin { get; }
        /// <summary>
        /// Created on first access and then reused, so every binding gets the same command
        /// instance.
        /// </summary>
        public DelegateCommand ManageSubscriptionCommand => _manageSubscriptionCommand ?? (_manageSubscriptionCommand = new DelegateCommand(ExecuteManageSubscriptionCommand));

        public DeviceLimitReachedViewModel(IValtedorService valtedorService, INavigationService<LoginViewModel> loginNavigationService)
        {
            _valtedorService = valtedorService;
            NavigateLogin = new NavigateCommand<LoginViewModel>(loginNavigationService);
        }

        private void ExecuteManageSubscriptionCommand()
        {
            _valtedorService.LaunchUrlAsync(ResourceUtils.Get<string>("ManageSubscriptionsUrl"));
        }
    }
}
