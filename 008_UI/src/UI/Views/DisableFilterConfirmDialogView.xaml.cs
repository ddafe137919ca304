using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for DisableFilterConfirmDialogView.xaml
    /// </summary>
    public partial class DisableFilterConfirmDialogView : UserControl
    {
        public DisableFilterConfirmDialogView()
        {
            // InitializeComponent must run first; named XAML elements are null until then.
            InitializeComponent();
        }
    }
}
