using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for AntivirusConflictView.xaml
    /// </summary>
    public partial class AntivirusConflictView : UserControl
    {
        public AntivirusConflictView()
        {
            InitializeComponent();
        }
    }
}
