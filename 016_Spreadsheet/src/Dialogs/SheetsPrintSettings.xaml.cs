/*
 * Code-behind for the sheets print settings user control; the constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for SheetsPrintSettings.xaml
    /// </summary>
    public partial class SheetsPrintSettings : UserControl
    {
        public SheetsPrintSettings()
        {
            InitializeComponent();
        }
    }
}
