using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Color = System.Windows.Media.Color;

namespace Spreadsheet.Controls
{
    public partial class FontControl : UserControl
    {
        /// <summary>
        /// The font name, size, color picker and preview are all declared in XAML.
        /// </summary>
        public FontControl()
        {
            InitializeComponent();
        }

        private void RadRibbonComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
           
        }
    }
}
