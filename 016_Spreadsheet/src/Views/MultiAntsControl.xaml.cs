/*
 * Code-behind for a user control whose content comes entirely from its XAML and is loaded by
 * InitializeComponent.
 */
using ExcelLibInterop;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Interaction logic for MultiAntsControl.xaml
    /// </summary>
    public partial class MultiAntsControl : UserControl
    {
        public MultiAntsControl()
        {
            InitializeComponent();
        }
    }
}
