/*
 * Code-behind that loads the control's markup and lets Enter in the size combo box push its typed
 * text to the bound source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Color = System.Windows.Media.Color;

namespace Spreadsheet.Controls
{
    public partial class FontControl : UserControl
    {
        public FontControl()
        {
            InitializeComponent();
        }

        /// <summary>Enter in the size box takes the size typed in it.</summary>
        private void RadRibbonComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Pushes Text to its source at once; if Text has no binding, the null-conditional
                // skips the update.
                xSizeComboBox.GetBindingExpression(ComboBox.TextProperty)?.UpdateSource();
                e.Handled = true;
            }
        }
    }
}
