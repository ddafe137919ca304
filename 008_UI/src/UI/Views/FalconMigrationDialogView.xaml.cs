using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for FalconMigrationDialogView.xaml
    /// </summary>
    public partial class FalconMigrationDialogView : UserControl
    {
        public FalconMigrationDialogView()
        {
            InitializeComponent();
        }
    }
}
