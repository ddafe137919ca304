using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for SetupProgressView.xaml
    /// </summary>
    public partial class SetupProgressView : UserControl
    {
        public SetupProgressView()
        {
            InitializeComponent();
        }
    }
}
