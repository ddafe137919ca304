/*
 * Navigation contract that takes one TParameter argument for the target view model type.
 */
using Valtedor.Mvvm;

namespace Valtedor.Service
{
    public interface IParamNavigationService<TParameter, TViewModel>
        where TViewModel : ViewModelBase
    {
        void Navigate(TParameter parameter);
    }
}
