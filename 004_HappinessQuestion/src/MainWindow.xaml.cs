/*
 * Sets the main window's own minimize and close images from the Images folder beside the
 * executable and handles mouse input on them and on the window. Two handlers close the application
 * with exit code 0, two minimize the window, and a left-button press drags the window.
 */
using System;

namespace HappinessQuestion {
    
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window {

        /// <summary>
        /// Same behavior as the before and after helpers in Home: the text around the first
        /// occurrence of pos, or "" when pos is absent.
        /// </summary>
        public string before(string input, string pos)
        {
            int idx = input.IndexOf(pos);
            if (idx == -1)
                return "";

            return input.Substring(0, idx);
        }

        public string after(string input, string pos)
        {
            int idx = input.IndexOf(pos);
            if (idx == -1)
                return "";

            return input.Substring(idx + pos.Length);
        }
        
        /// <summary>
        /// MainWindow
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Image paths are built from the application's base directory, so the Images folder
            // must sit beside the executable.
            string minimizePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\galbera-4.png";
            minimizeImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(minimizePath));

            string closePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\galbera-7.png";
            closeImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(closePath));
        }

        private void Right_button_close_click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Exit code 0 marks a normal close, unlike the -1 used in Home when its logo fails to
            // load.
            System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
            System.Windows.Application.Current.Shutdown(0);
        }

        private void Left_button_close_down(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
                System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
                System.Windows.Application.Current.Shutdown(0);
        }

        private void Right_button_minimize_click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
                this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void Left_button_minimize_down(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
                this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void WindowMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
           // DragMove moves the window with the mouse while the left button is held. WPF throws if
           // it is called when that button is not pressed, so this handler must stay on a
           // left-button-down event.
           DragMove();
        }
    }
}
