using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for ParentModeEnabledView.xaml
    /// </summary>
    public partial class ParentModeEnabledView : UserControl
    {
        public ParentModeEnabledView()
        {
            InitializeComponent();
        }
    }
}
