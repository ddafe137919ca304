/*
 * Shows a setup error message passed in at creation and offers a command that returns to the login
 * screen.
 */
using Valtedor.Commands;
using Valtedor.Mvvm;
using Valtedor.Service;

namespace UI.ViewModels
{
    class SetupFailedViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once at construction and never changed afterwards.
        /// </summary>
        public string ErrorMessage { get; }
        public NavigateCommand<LoginViewModel> NavigateLogin { get; }
        public SetupFailedViewModel(string errorMessage, INavigationService<LoginViewModel> loginNavigationService)
        {
            ErrorMessage = errorMessage;
            NavigateLogin = new NavigateCommand<LoginViewModel>(loginNavigationService);
        }
    }
}
