using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for AddChildView.xaml
    /// </summary>
    public partial class AddChildView : UserControl
    {
        public AddChildView()
        {
            InitializeComponent();
        }
    }
}
