/*
 * Code-behind that sends the control's font-size commands to the PageObjectPropertiesViewModel
 * held in its DataContext, and puts toggle buttons back in line with their bound values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PDFCommon.ViewModels;

namespace PDFCommon.Controls
{
    /// <summary>
    /// Interaction logic for FontControl.xaml
    /// </summary>
    public partial class FontControl
    {
        private PageObjectPropertiesViewModel ViewModel => DataContext as PageObjectPropertiesViewModel;

        public FontControl()
        {
            InitializeComponent();
        }

        private void OnFontIncrease(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.IncreaseFontSize();
        }

        private void CanIncreaseFontSize(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no such view model in DataContext the command is reported as disabled, and
            // Handled stops the query from routing further up the tree.
            e.CanExecute = ViewModel?.CanIncreaseFontSize() ?? false;
            e.Handled = true;
        }

        private void OnFontDecrease(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.DecreaseFontSize();
        }

        private void CanDecreaseFontSize(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel?.CanDecreaseFontSize() ?? false;
            e.Handled = true;
        }

        /// <summary>
        /// UpdateTarget re-reads the bound source, so the button's IsChecked goes back to what the
        /// bound property holds rather than what the click set.
        /// </summary>
        private void RestoreToggleButtonIsCheckedState(object sender, RoutedEventArgs e)
        {
            (sender as ToggleButton).GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateTarget();
        }
    }
}
