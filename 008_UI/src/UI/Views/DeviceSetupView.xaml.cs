using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for DeviceSetupView.xaml
    /// </summary>
    public partial class DeviceSetupView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout, including AccountsListView; nothing else runs here.
        /// </summary>
        public DeviceSetupView()
        {
            InitializeComponent();
        }
    }
}
