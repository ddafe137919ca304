/*
 * Empty view model for a dialog that needs no data or commands.
 */
using Valtedor.Mvvm;

namespace UI.ViewModels
{
    class ParentModeFilterDisabledDialogViewModel : ViewModelBase
    {
        public ParentModeFilterDisabledDialogViewModel()
        {

        }
    }
}
