/*
 * Code-behind for the Data ribbon tab, an OfficeRadRibbonTab subclass; the constructor only loads
 * its XAML, so its controls, bindings and handlers all come from the markup.
 */
using ExcelApp;
using MiraLor.Controls;
using MiraLor.Controls.Ribbon;
using MiraLor.ResourceManagement;
using MiraLor.ResourceManagement.ControlWrappers;
using System.Windows;
using System.Windows.Controls;

namespace SpreadsheetApp.Views.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for DataTab.xaml
    /// </summary>
    public partial class DataTab : OfficeRadRibbonTab
    {
        public DataTab()
        {
            InitializeComponent();
        }
    }
}
