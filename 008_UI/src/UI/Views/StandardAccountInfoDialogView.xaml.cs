using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for StandardAccountInfoDialogView.xaml
    /// </summary>
    public partial class StandardAccountInfoDialogView : UserControl
    {
        public StandardAccountInfoDialogView()
        {
            InitializeComponent();
        }
    }
}
