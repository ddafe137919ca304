using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout, including AccountsListView; nothing else runs here.
        /// </summary>
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
