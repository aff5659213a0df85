/*
 * Code-behind for the View ribbon tab; the constructor only loads the XAML that defines the tab.
 */
using ExcelApp;
using MiraLor.Controls;
using MiraLor.Controls.Ribbon;
using System.Windows;
using System.Windows.Controls;

namespace SpreadsheetApp.Views.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for ViewTab.xaml
    /// </summary>
    public partial class ViewTab : OfficeRadRibbonTab
    {
        public ViewTab()
        {
            InitializeComponent();
        }
    }
}
