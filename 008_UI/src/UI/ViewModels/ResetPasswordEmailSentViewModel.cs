/*
 * Shows the address the reset link was sent to, and offers a command back to the login screen.
 */
using System.Windows.Input;
using Valtedor.Commands;
using Valtedor.Mvvm;
using Valtedor.Service;

namespace UI.ViewModels
{
    internal class ResetPasswordEmailSentViewModel : ViewModelBase
    {
        private string _email;
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public ICommand NavigateLoginCommand { get; }

        public ResetPasswordEmailSentViewModel(
            string email,
            INavigationService<LoginViewModel> loginNavigationService)
        {
            Email = email;
            NavigateLoginCommand = new NavigateCommand<LoginViewModel>(loginNavigationService);
        }
    }
}
