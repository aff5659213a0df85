/*
 * Code-behind for the Review ribbon tab, whose constructor only builds the tab from its XAML
 * markup.
 */
using ExcelApp;
using MiraLor.Controls;
using MiraLor.Controls.Ribbon;
using System.Windows;
using System.Windows.Controls;

namespace SpreadsheetApp.Views.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for ReviewTab.xaml
    /// </summary>
    public partial class ReviewTab : OfficeRadRibbonTab
    {
        public ReviewTab()
        {
            InitializeComponent();
        }
    }
}
