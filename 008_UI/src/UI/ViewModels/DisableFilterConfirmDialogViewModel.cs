/*
 * Turns the selected children into readable dialog text: children A, B and C give "A, B and C",
 * and a single child gives just that name.
 */
using Valtedor.Mvvm;
using System.Collections.Generic;
using System.Linq;
using UI.Models;

namespace UI.ViewModels
{
    class DisableFilterConfirmDialogViewModel : ViewModelBase
    {
        public string ChildNames { get; }

        public DisableFilterConfirmDialogViewModel(List<WindowsAccount> children)
        {
            IEnumerable<string> childNames = children.Select(child => child.Name);
            // An empty list falls to FirstOrDefault and gives null.
            ChildNames = childNames.Count() > 1 ? string.Join(", ", childNames.Take(childNames.Count() - 1)) + " and " + childNames.Last() : childNames.FirstOrDefault();
        }
    }
}
