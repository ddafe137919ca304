/*
 * Shows the dialog for a view model type and returns a task that yields a Result.
 */
using Valtedor.Results;
using Valtedor.Mvvm;
using System.Threading.Tasks;

namespace Valtedor.Service
{
    public interface IDialogNavigationService<TViewModel>
        where TViewModel : ViewModelBase
    {
        Task<Result> Show();
    }
}
