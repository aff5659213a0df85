/*
 * Loads its XAML content. BlockClose marks mouse-button events handled, so they stop routing to
 * outer elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ctrl = QuareFen.Wpf.Controls;

namespace MiraLor.Context
{
    public partial class ChartLayoutsDropDownControl : UserControl
    {
        public ChartLayoutsDropDownControl()
        {            
            InitializeComponent();
        }

        private void BlockClose(object sender, MouseButtonEventArgs e)
        {
			e.Handled = true;
		}
    }
}
