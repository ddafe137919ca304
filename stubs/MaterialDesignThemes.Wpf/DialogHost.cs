// Stand-in for MaterialDesignThemes.Wpf.DialogHost (the package is not served here): the members
// the UI uses. The host is a panel around the window's content; Show lays the dialog's content
// over it and completes with the parameter of the CloseDialogCommand that closes it.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public class DialogHost : Grid
    {
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand();

        static DialogHost current;
        Border overlay;
        TaskCompletionSource<object> closed;

        public DialogHost()
        {
            current = this;
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (sender, e) => Close(e.Parameter)));
        }

        /// <summary>Shows content (a view model, drawn through its DataTemplate) in the last host created; the task gives the close parameter.</summary>
        public static Task<object> Show(object content)
        {
            DialogHost host = current;
            host.Close(null);
            host.closed = new TaskCompletionSource<object>();
            host.overlay = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)),
                Child = new Border
                {
                    Background = Brushes.White,
                    Padding = new Thickness(24),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Child = new ContentControl { Content = content }
                }
            };
            SetRowSpan(host.overlay, int.MaxValue);
            SetColumnSpan(host.overlay, int.MaxValue);
            host.Children.Add(host.overlay);
            return host.closed.Task;
        }

        void Close(object parameter)
        {
            if (overlay == null)
                return;
            Children.Remove(overlay);
            overlay = null;
            closed.SetResult(parameter);
        }
    }
}
