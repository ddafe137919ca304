using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for ReassignChildView.xaml
    /// </summary>
    public partial class ReassignChildView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout, including AccountsListView; nothing else runs here.
        /// </summary>
        public ReassignChildView()
        {
            InitializeComponent();
        }
    }
}
