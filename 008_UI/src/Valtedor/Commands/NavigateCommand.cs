using System;
using System.Windows.Input;
using Valtedor.Mvvm;
using Valtedor.Service;

namespace Valtedor.Commands
{
    /// <summary>
    /// A command that navigates to the view model its navigation service creates.
    /// </summary>
    public class NavigateCommand<TViewModel> : ICommand where TViewModel : ViewModelBase
    {
        private readonly INavigationService<TViewModel> _navigationService;

        /// <summary>
        /// This is never raised, and CanExecute is always true.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public NavigateCommand(INavigationService<TViewModel> navigationService)
        {
            _navigationService = navigationService;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The command parameter is ignored, and each run asks the service to navigate again.
            _navigationService.Navigate();
        }
    }
}
