/*
 * Creates a new view model through the supplied factory on every Navigate call and sets it as the
 * current view in the shared NavigationStore.
 */
using System;
using Valtedor.Mvvm;
using Valtedor.Stores;

namespace Valtedor.Service
{
    public class NavigationService<TViewModel> : INavigationService<TViewModel> where TViewModel : ViewModelBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly Func<TViewModel> _createViewModel;

        public NavigationService(NavigationStore navigationStore, Func<TViewModel> createViewModel)
        {
            _navigationStore = navigationStore;
            _createViewModel = createViewModel;
        }

        public void Navigate()
        {
            // No view model is reused, so a repeated call shows a fresh instance.
            _navigationStore.NavigateTo(_createViewModel());
        }
    }
}
