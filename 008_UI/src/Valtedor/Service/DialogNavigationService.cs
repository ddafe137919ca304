/*
 * Shows a newly created view model as a MaterialDesign DialogHost dialog and returns the Result
 * that the dialog closed with.
 */
using MaterialDesignThemes.Wpf;
using Valtedor.Results;
using Valtedor.Mvvm;
using System;
using System.Threading.Tasks;

namespace Valtedor.Service
{
    public class DialogNavigationService<TViewModel> : IDialogNavigationService<TViewModel> where TViewModel : ViewModelBase
    {
        private readonly Func<TViewModel> _createViewModel;

        public DialogNavigationService(Func<TViewModel> createViewModel)
        {
            _createViewModel = createViewModel;
        }

        async Task<Result> IDialogNavigationService<TViewModel>.Show()
        {
            // DialogHost.Show completes when the dialog closes, and a close value that is not a
            // Result turns into null through the as cast.
            return await DialogHost.Show(_createViewModel()) as Result;
        }
    }
}
