using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for SetupFailedView.xaml
    /// </summary>
    public partial class SetupFailedView : UserControl
    {
        public SetupFailedView()
        {
            InitializeComponent();
        }
    }
}
