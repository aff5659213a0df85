/*
 * Code-behind whose constructor only loads the control's XAML markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    public partial class ExportTextDataControl : UserControl
    {
        public ExportTextDataControl()
        {
            InitializeComponent();
        }


        private void combo_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
