using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for UpdateCheckView.xaml
    /// </summary>
    public partial class UpdateCheckView : UserControl
    {
        public UpdateCheckView()
        {
            InitializeComponent();
        }
    }
}
