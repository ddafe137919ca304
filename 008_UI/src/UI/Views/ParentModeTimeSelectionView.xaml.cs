using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.ViewModels;

namespace UI.Views
{
    /// <summary>
    /// Interaction logic for ParentModeTimeSelectionView.xaml
    /// </summary>
    public partial class ParentModeTimeSelectionView : UserControl
    {
        // regex for hours
        private readonly Regex _hoursRegex = new Regex("^([0-9]|1[0-9]|2[0-3])$");

        // regex for mins
        private readonly Regex _minsRegex = new Regex("^([1-5]?[0-9])$");

        public ParentModeTimeSelectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Restricts the user to enter invalid hours
        /// </summary>
        /// <param name="sender">textbox</param>
        /// <param name="e">hours</param>
        private void HoursTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Validates the text as it would read after this input, so "2"+"3" gives "23" and is
            // accepted, while "24" is blocked.
            e.Handled = !_hoursRegex.IsMatch(((TextBox)sender).Text + e.Text);
        }

        /// <summary>
        /// Restricts the user to enter invalid mins
        /// </summary>
        /// <param name="sender">textbox</param>
        /// <param name="e">mins</param>
        private void MinutesTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same check for minutes: 0 to 59, so "5"+"9" passes but "6"+"0" is blocked.
            e.Handled = !_minsRegex.IsMatch(((TextBox)sender).Text + e.Text);
        }

        /// <summary>
        /// Make elements unenable and enble based on the selction of the options.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Routed Event</param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Only RadioButton children are counted, so the StackPanel holding the text boxes does
            // not shift the indices.
            var radioButtons = RadioButtonGroup.Children.OfType<RadioButton>().ToList();
            // The index is -1 when no button is checked yet.
            var index = radioButtons.IndexOf(radioButtons.FirstOrDefault(rb => rb.IsChecked == true));

            //Disable or enable the text boxes
            if (HoursTextBox != null)
            {
                // The fields may still be null if Checked fires during InitializeComponent. Index
                // 2 is the third radio button, the only one that unlocks the time fields.
                HoursTextBox.IsEnabled = index == 2;
            }
            if (MinutesTextBox != null)
            {
                MinutesTextBox.IsEnabled = index == 2;
            }

            //Update Selected Parent mode type
            if (index != -1)
            {
                var viewModel = DataContext as ParentModeTimeSelectionViewModel;
                if (viewModel != null)
                {
                    // The enum values are taken to start at 1 in the same order as the buttons, so
                    // index 0 maps to value 1.
                    viewModel.SelectedParentModeType = (Models.ParentMode.ParentModeType)index + 1;
                }
            }
        }
    }
}
