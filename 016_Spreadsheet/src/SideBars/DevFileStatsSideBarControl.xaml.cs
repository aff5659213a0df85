/*
 * Shows file statistics from the spreadsheet library as JSON text. The text is fetched when the
 * panel loads and fetched again on each button click.
 */
using System.Windows;
using System.Windows.Controls;
using ExcelLibInterop;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for DevFileStatsSideBarControl.xaml
    /// </summary>
    public partial class DevFileStatsSideBarControl
    {
        public DevFileStatsSideBarControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            StatsWindow.Text = ExcelLib.GetFileStatsAsJson();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StatsWindow.Text = ExcelLib.GetFileStatsAsJson();
        }
    }
}
