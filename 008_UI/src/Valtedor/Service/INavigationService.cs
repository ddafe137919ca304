/*
 * Switches to the view for the given view model type, synchronously and without arguments.
 */
using Valtedor.Mvvm;

namespace Valtedor.Service
{
    public interface INavigationService<TViewModel>
        where TViewModel : ViewModelBase
    {
        void Navigate();
    }
}
