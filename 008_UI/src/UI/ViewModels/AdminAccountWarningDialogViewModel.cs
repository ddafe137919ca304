using Valtedor.Mvvm;

namespace UI.ViewModels
{
    /// <summary>
    /// Dialog shown before an administrator account is protected; it closes with a success
    /// result when the parent continues anyway.
    /// </summary>
    class AdminAccountWarningDialogViewModel : ViewModelBase
    {
        public AdminAccountWarningDialogViewModel()
        {

        }
    }
}
