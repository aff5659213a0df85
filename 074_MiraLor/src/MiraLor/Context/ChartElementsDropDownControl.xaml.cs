/*
 * Code-behind for a drop-down user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Context
{
    public partial class ChartElementsDropDownControl : UserControl
    {
        public ChartElementsDropDownControl()
        {
            InitializeComponent();
        }
    }
}
