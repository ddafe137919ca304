/*
 * Starts device registration as soon as it is created and routes the outcome to one of three
 * screens. Success logs an analytics event and shows the success screen. An API device-limit code
 * shows the device-limit screen. Any other error shows the failure screen with its message.
 */
using Valtedor.Mvvm;
using Valtedor.Results;
using Valtedor.Service;
using Microsoft.AppCenter.Analytics;
using System.Threading.Tasks;

namespace UI.ViewModels
{
    class SetupProgressViewModel : ViewModelBase
    {
        private readonly IValtedorService _valtedorService;
        private readonly IParamNavigationService<string, SetupFailedViewModel> _setupFailedNavigationService;
        private readonly INavigationService<SetupSuccessViewModel> _setupSuccessNavigationService;
        private readonly INavigationService<DeviceLimitReachedViewModel> _deviceLimitReachedNavigationService;

        public SetupProgressViewModel(IValtedorService valtedorService,IParamNavigationService<string, SetupFailedViewModel> setupFailedNavigationService, INavigationService<SetupSuccessViewModel> setupSuccessNavigationService, INavigationService<DeviceLimitReachedViewModel> deviceLimitReachedNavigationService)
        {
            _valtedorService = valtedorService;
            _setupFailedNavigationService = setupFailedNavigationService;
            _setupSuccessNavigationService = setupSuccessNavigationService;
            _deviceLimitReachedNavigationService = deviceLimitReachedNavigationService;
            // Registration starts on the thread pool when the view model is built, and the
            // constructor does not wait for it.
            Task.Run(ExecuteRegisterDeviceAsync);
        }

        private async void ExecuteRegisterDeviceAsync()
        {
            var result = await _valtedorService.RegisterDeviceAsync();
            if (result.Success)
            {
                // The event is recorded before navigating, and only for a successful registration.
                Analytics.TrackEvent("DeviceRegistered");
                _setupSuccessNavigationService.Navigate();
            }
            else
            {
                // A failure that is not an error result navigates nowhere and leaves this screen
                // showing.
                if (result is IErrorResult errorResult)
                {
                    // The device-limit code gets its own screen. Every other error shows its
                    // message on the failure screen.
                    if (errorResult.Exception is ApiException apiException && apiException.Code == Valtedor.Constants.API_CODE_DEVICE_LIMIT_REACHED)
                    {
                        _deviceLimitReachedNavigationService.Navigate();
                    }
                    else
                    {
                        // The error's own message becomes the failure screen's parameter.
                        _setupFailedNavigationService.Navigate(errorResult.Message);
                    }
                }
            }
        }
    }
}
