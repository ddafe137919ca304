using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for SetupSuccessView.xaml
    /// </summary>
    public partial class SetupSuccessView : UserControl
    {
        public SetupSuccessView()
        {
            InitializeComponent();
        }
    }
}
