using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for AssignChildConfirmationDialogView.xaml
    /// </summary>
    public partial class AssignChildConfirmationDialogView : UserControl
    {
        public AssignChildConfirmationDialogView()
        {
            // InitializeComponent must run first; named XAML elements are null until then.
            InitializeComponent();
        }
    }
}
