using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for AssignChildView.xaml
    /// </summary>
    public partial class AssignChildView : UserControl
    {
        public AssignChildView()
        {
            InitializeComponent();
        }
    }
}
