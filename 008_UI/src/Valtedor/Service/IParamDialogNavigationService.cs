/*
 * Like the dialog navigation contract, except that Show takes one TParameter value and still
 * returns a task that yields a Result.
 */
using Valtedor.Results;
using Valtedor.Mvvm;
using System.Threading.Tasks;

namespace Valtedor.Service
{
    public interface IParamDialogNavigationService<TParameter, TViewModel>
        where TViewModel : ViewModelBase
    {
        Task<Result> Show(TParameter parameter);
    }
}
