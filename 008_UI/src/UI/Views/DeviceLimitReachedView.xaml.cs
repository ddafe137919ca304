using System.Windows.Controls;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for DeviceLimitReachedView.xaml
    /// </summary>
    public partial class DeviceLimitReachedView : UserControl
    {
        public DeviceLimitReachedView()
        {
            InitializeComponent();
        }
    }
}
