/*
 * Backs the main window shell. It exposes the NavigationStore that holds the current screen, one
 * NavigateCommand for each reachable view, and commands to minimize or close the window. Each
 * navigation service is wrapped once in the constructor, so bindings share the same command
 * objects for the life of the view model. Closing shuts down the whole application, and the exit
 * code depends on whether the app was launched for uninstall.
 */
using Microsoft.AppCenter.Analytics;
using Valtedor.Commands;
using Valtedor.Service;
using Valtedor.Stores;
using Valtedor.Mvvm;
using System.Windows;
using System.Windows.Input;
using UI.Models;

namespace UI.ViewModels
{
    internal class MainViewModel : ViewModelBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly IValtedorService _valtedorService;
        /// <summary>
        /// Backs CurrentWindowState. Setting it through SetProperty raises change notification, so
        /// a window bound to it can follow the new state.
        /// </summary>
        private WindowState _windowState;

        public NavigationStore NavigationStore => _navigationStore;

        public WindowState CurrentWindowState
        {
            get => _windowState;
            set => SetProperty(ref _windowState, value);
        }

        /// <summary>
        /// Built on first access and reused afterwards, like the minimize command below.
        /// </summary>
        private DelegateCommand _closeCommand;
        public DelegateCommand CloseCommand =>
            _closeCommand ??= new DelegateCommand(ExitApp);

        private DelegateCommand _minimizeCommand;
        public DelegateCommand MinimizeCommand =>
            _minimizeCommand ??= new DelegateCommand(ExecuteMinimizeCommand);

        public ICommand NavigateHome { get; }
        public ICommand NavigateAssignChild { get; }
        public ICommand NavigateParentModeTimeSelection { get; }
        public ICommand NavigateParentModeEnabled { get; }
        public ICommand NavigateDisableFilter { get; }
        public ICommand NavigateAboutValtedor { get; }
        public ICommand NavigateCheckForUpdates { get; }
        public ICommand NavigateLogin { get; }
        /// <summary>
        /// Exposed publicly for bindings; the view model itself reads nothing from it.
        /// </summary>
        public ValtedorSettingsStore ValtedorSettingsStore { get; }

        public MainViewModel(NavigationStore navigationStore,
            ValtedorSettingsStore valtedorSettingsStore,
            IValtedorService valtedorService,
            INavigationService<HomeViewModel> homeNavigationService,
            INavigationService<ReassignChildViewModel> assignChildNavigationService,
            INavigationService<ParentModeTimeSelectionViewModel> parentModeTimeSelectionNavigationService,
            INavigationService<ParentModeEnabledViewModel> parentModeEnabledNavigationService,
            INavigationService<DisableFilterViewModel> disableFilterNavigationService,
            INavigationService<AboutValtedorViewModel> aboutValtedorNavigationService,
            INavigationService<UpdateCheckViewModel> updatesCheckNavigationService,
            INavigationService<LoginViewModel> loginNavigationService)
        {
            _navigationStore = navigationStore;
            _valtedorService = valtedorService;
            ValtedorSettingsStore = valtedorSettingsStore;

            NavigateHome = new NavigateCommand<HomeViewModel>(homeNavigationService);
            NavigateAssignChild = new NavigateCommand<ReassignChildViewModel>(assignChildNavigationService);
            NavigateParentModeTimeSelection = new NavigateCommand<ParentModeTimeSelectionViewModel>(parentModeTimeSelectionNavigationService);
            NavigateParentModeEnabled = new NavigateCommand<ParentModeEnabledViewModel>(parentModeEnabledNavigationService);
            NavigateDisableFilter = new NavigateCommand<DisableFilterViewModel>(disableFilterNavigationService);
            NavigateAboutValtedor = new NavigateCommand<AboutValtedorViewModel>(aboutValtedorNavigationService);
            NavigateCheckForUpdates = new NavigateCommand<UpdateCheckViewModel>(updatesCheckNavigationService);
            NavigateLogin = new NavigateCommand<LoginViewModel>(loginNavigationService);
        }

        private void ExecuteMinimizeCommand()
        {
            // Minimizes the window by changing the bound state property rather than by calling the
            // Window object.
            CurrentWindowState = WindowState.Minimized;
        }

        public void ExecuteLaunchUrl(string url)
        {
            // Passes the URL straight to the service; the view model does no checking of its own.
            _valtedorService.LaunchUrlAsync(url);
        }

        private void ExitApp()
        {
            // Closing during an Uninstall launch exits with -1, while LoginViewModel exits with 0
            // after a successful uninstall login. The exit code therefore shows whether the user
            // logged in before the window closed.
            if (App.AppLaunchType == AppLaunchType.Uninstall)
            {
                Application.Current.Shutdown(-1);
            }
            else
            {
                Application.Current.Shutdown(0);
            }
        }
    }
}
