/*
 * Exposes a continue command that moves from this agreement screen to the antivirus conflict
 * screen.
 */
using Valtedor.Commands;
using Valtedor.Mvvm;
using Valtedor.Service;

namespace UI.ViewModels
{
    internal class DataDisclosureAgreementViewModel : ViewModelBase
    {
        public NavigateCommand<AntivirusConflictViewModel> ContinueCommand { get; }
        
        public DataDisclosureAgreementViewModel(INavigationService<AntivirusConflictViewModel> antivirusConflictNavigationService)
        {
            ContinueCommand = new NavigateCommand<AntivirusConflictViewModel>(antivirusConflictNavigationService);
        }
    }
}
