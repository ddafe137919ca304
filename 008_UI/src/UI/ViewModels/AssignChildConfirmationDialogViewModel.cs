/*
 * Holds the Windows account picked for assignment, exposed read-only so a confirmation dialog can
 * bind to it.
 */
using Valtedor.Mvvm;
using UI.Models;

namespace UI.ViewModels
{
    class AssignChildConfirmationDialogViewModel : ViewModelBase
    {
        public WindowsAccount WindowsAccount { get; }

        public AssignChildConfirmationDialogViewModel(WindowsAccount windowsAccount)
        {
            WindowsAccount = windowsAccount;
        }
    }
}
