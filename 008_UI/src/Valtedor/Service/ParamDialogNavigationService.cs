/*
 * Opens a modal dialog whose view model is built from a caller-supplied parameter, and reports how
 * the dialog closed as a Result.
 */
using Valtedor.Mvvm;
using Valtedor.Results;
using System;
using System.Threading.Tasks;
using MaterialDesignThemes.Wpf;

namespace Valtedor.Service
{
    public class ParamDialogNavigationService<TParameter, TViewModel> : IParamDialogNavigationService<TParameter, TViewModel>
           where TViewModel : ViewModelBase
    {
        private readonly Func<TParameter, TViewModel> _createViewModel;
        public ParamDialogNavigationService(Func<TParameter, TViewModel> createViewModel)
        {
            _createViewModel = createViewModel;
        }

        async Task<Result> IParamDialogNavigationService<TParameter, TViewModel>.Show(TParameter parameter)
        {
            // Waits until the dialog host closes; a close value that is not a Result, or no value
            // at all, yields null.
            var tempresult = await DialogHost.Show(_createViewModel(parameter));
            return tempresult as Result;
        }        
    }
}
