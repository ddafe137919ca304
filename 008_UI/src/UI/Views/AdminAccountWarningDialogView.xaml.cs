using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for AdminAccountWarningDialogView.xaml
    /// </summary>
    public partial class AdminAccountWarningDialogView : UserControl
    {
        public AdminAccountWarningDialogView()
        {
            InitializeComponent();
        }
    }
}
