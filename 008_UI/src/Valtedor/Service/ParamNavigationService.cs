/*
 * Works like NavigationService, except that Navigate takes an argument that the factory uses to
 * build the view model before it goes to the shared NavigationStore.
 */
using System;
using Valtedor.Mvvm;
using Valtedor.Stores;

namespace Valtedor.Service
{
    public class ParamNavigationService<TParameter, TViewModel> : IParamNavigationService<TParameter, TViewModel> where TViewModel : ViewModelBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly Func<TParameter, TViewModel> _createViewModel;

        public ParamNavigationService(NavigationStore navigationStore, Func<TParameter, TViewModel> createViewModel)
        {
            _navigationStore = navigationStore;
            _createViewModel = createViewModel;
        }

        public void Navigate(TParameter parameter)
        {
            // Only the factory sees the parameter; the store receives just the built view model.
            _navigationStore.NavigateTo(_createViewModel(parameter));
        }
    }
}
