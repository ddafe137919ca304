using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for ParentModeFilterDisabledDialogView.xaml
    /// </summary>
    public partial class ParentModeFilterDisabledDialogView : UserControl
    {
        public ParentModeFilterDisabledDialogView()
        {
            // InitializeComponent must run first; named XAML elements are null until then.
            InitializeComponent();
        }
    }
}
