using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for DataDisclosureAgreementView.xaml
    /// </summary>
    public partial class DataDisclosureAgreementView : UserControl
    {
        public DataDisclosureAgreementView()
        {
            InitializeComponent();
        }
    }
}
