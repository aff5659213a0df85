/*
 * Code-behind for a tab user control that does nothing beyond loading its markup when constructed.
 */
namespace Spreadsheet.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for NameLinkTabControl.xaml
    /// </summary>
    public partial class NameLinkTabControl : UserControl
    {
        public NameLinkTabControl()
        {
            this.InitializeComponent();
        }
        
    }
}
