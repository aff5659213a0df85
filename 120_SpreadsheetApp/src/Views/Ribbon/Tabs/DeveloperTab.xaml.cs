/*
 * Code-behind for the Developer ribbon tab; the constructor only loads the tab's XAML through
 * InitializeComponent, with no further logic here.
 */
using ExcelApp;
using MiraLor.Controls;
using MiraLor.Controls.Ribbon;
using System.Windows;
using System.Windows.Controls;

namespace SpreadsheetApp.Views.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for DeveloperTab.xaml
    /// </summary>
    public partial class DeveloperTab : OfficeRadRibbonTab
    {
        public DeveloperTab()
        {
            InitializeComponent();
        }
    }
}
