/*
 * Code-behind for the page-setup view; it only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for PageSetupcontrol.xaml
    /// </summary>
    public partial class PageSetupControl : UserControl
    {
        public PageSetupControl()
        {
            InitializeComponent();
        }
    }
}
