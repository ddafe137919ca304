using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for AboutValtedorView.xaml
    /// </summary>
    public partial class AboutValtedorView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; this view has no code-behind logic of its own.
        /// </summary>
        public AboutValtedorView()
        {
            InitializeComponent();
        }
    }
}
