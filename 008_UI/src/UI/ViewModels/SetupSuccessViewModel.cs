/*
 * Backs the setup-complete screen with a single command that navigates to the home screen through
 * the injected navigation service.
 */
using Microsoft.AppCenter.Analytics;
using Valtedor.Commands;
using Valtedor.Mvvm;
using Valtedor.Service;

namespace UI.ViewModels
{
    class SetupSuccessViewModel : ViewModelBase
    {
        public NavigateCommand<HomeViewModel> NavigateHome { get; }
        public SetupSuccessViewModel(INavigationService<HomeViewModel> homeNavigationService)
        {
            NavigateHome = new NavigateCommand<HomeViewModel>(homeNavigationService);
        }
    }
}
