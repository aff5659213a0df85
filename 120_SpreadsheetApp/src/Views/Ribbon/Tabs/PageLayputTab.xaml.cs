/*
 * Code-behind for the page layout ribbon tab; its constructor only calls InitializeComponent to
 * build the tab from its XAML.
 */
using ExcelApp;
using MiraLor.Controls;
using MiraLor.Controls.Ribbon;
using System.Windows;
using System.Windows.Controls;

namespace SpreadsheetApp.Views.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for PageLayputTab.xaml
    /// </summary>
    public partial class PageLayputTab : OfficeRadRibbonTab
    {
        public PageLayputTab()
        {
            InitializeComponent();
        }
    }
}
