/*
 * Code-behind for a user control that only loads its markup in the constructor.
 */
namespace Spreadsheet.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    
    /// <summary>
    /// Interaction logic for NameControl.xaml
    /// </summary>
    public partial class NameControl : UserControl
    {
        public NameControl()
        {
            this.InitializeComponent();
        }
    }
}
