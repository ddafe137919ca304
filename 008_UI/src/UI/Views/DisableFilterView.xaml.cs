using System.Windows.Controls;
using UI.ViewModels;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for DisableFilterView.xaml
    /// </summary>
    public partial class DisableFilterView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout, including the AccountsListView; no other code-behind logic here.
        /// </summary>
        public DisableFilterView()
        {
            InitializeComponent();
        }
    }
}
