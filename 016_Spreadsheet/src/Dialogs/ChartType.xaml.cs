/*
 * Code-behind for a chart-type control in which OK and Cancel both just close the enclosing Window
 * found by FindParent, without setting any result here.
 */
using System.Windows;
using System.Windows.Controls;
using MiraLor;
using Spreadsheet.ViewModels.Dialogs;
using Spreadsheet;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ChartType.xaml
    /// </summary>
    public partial class ChartType : UserControl
    {
        public ChartType()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.FindParent<Window>().Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.FindParent<Window>().Close();
        }
    }
}
