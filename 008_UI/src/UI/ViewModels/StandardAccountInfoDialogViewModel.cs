/*
 * Empty view model for an information dialog with no data or commands.
 */
using Valtedor.Mvvm;

namespace UI.ViewModels
{
    public class StandardAccountInfoDialogViewModel : ViewModelBase
    {
        public StandardAccountInfoDialogViewModel()
        {

        }
    }
}
