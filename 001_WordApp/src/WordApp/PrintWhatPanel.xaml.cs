using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WordApp
{
    /// <summary>
    /// Interaction logic for PrintWhatPanel.xaml
    /// </summary>
    public partial class PrintWhatPanel : UserControl
    {
        public PrintWhatPanel()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty PrintWhatTitleProperty =
            DependencyProperty.Register("PrintWhatTitle", typeof(string), typeof(PrintWhatPanel), new PropertyMetadata(string.Empty));

        public string PrintWhatTitle
        {
            get => (string)GetValue(PrintWhatTitleProperty);
            set => SetValue(PrintWhatTitleProperty, value);
        }

        public static readonly DependencyProperty IsLocatedInExportProperty =
            DependencyProperty.Register("IsLocatedInExport", typeof(bool), typeof(PrintWhatPanel));

        public bool IsLocatedInExport
        {
            get => (bool)GetValue(IsLocatedInExportProperty);
            set => SetValue(IsLocatedInExportProperty, value);
        }

        /// <summary>
        /// Tab is handled here so keyboard focus can leave the text box instead of stopping inside
        /// it.
        /// </summary>
        private void WatermarkTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            //We need to handle the Tab key in order to be able to move the focus forward and backward using only the keyboard. 
            //We are also handling the Shift + Tab combination which is responsible for moving the focus backwards.
            if (e.Key == Key.Tab)
            {
                System.Windows.Input.FocusNavigationDirection direction = FocusNavigationDirection.Next;

                // Either Shift key turns the move backwards.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    direction = FocusNavigationDirection.Previous;
                }

                System.Windows.Input.TraversalRequest tRequest = new System.Windows.Input.TraversalRequest(direction);
                (sender as UIElement)?.MoveFocus(tRequest);

                // Marking Tab handled stops the text box from acting on it after focus has already
                // moved.
                e.Handled = true;
            }
        }

    }
}
