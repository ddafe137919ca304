using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using UI.ViewModels;

namespace UI
{
    /// <summary>
    /// The window: the current view model of the navigation store, drawn through the view
    /// templates, under a title bar with back, menu, minimise and close.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // A link in any view is opened by the service, not by this process.
            AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler((sender, e) =>
            {
                ((MainViewModel)DataContext).ExecuteLaunchUrl(e.Uri.ToString());
                e.Handled = true;
            }));
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
