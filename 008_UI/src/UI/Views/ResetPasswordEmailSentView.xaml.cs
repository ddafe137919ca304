using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for ResetPasswordEmailSentView.xaml
    /// </summary>
    public partial class ResetPasswordEmailSentView : UserControl
    {
        public ResetPasswordEmailSentView()
        {
            InitializeComponent();
        }
    }
}
