/*
 * Code-behind for the sheet's ribbon view, an OfficeRadRibbonView subclass; its constructor only
 * loads the view's XAML through InitializeComponent.
 */
using MiraLor.Controls.Ribbon;
using Spreadsheet.EventSources;
using System.Windows.Controls;
using System.Windows.Interop;

namespace SpreadsheetApp.Views.Ribbon
{
    /// <summary>
    /// Interaction logic for SheetRadRibbonView.xaml
    /// </summary>
    public partial class SheetRadRibbonView : OfficeRadRibbonView
    {
        public SheetRadRibbonView()
        {
            InitializeComponent();
        }
    }
}
