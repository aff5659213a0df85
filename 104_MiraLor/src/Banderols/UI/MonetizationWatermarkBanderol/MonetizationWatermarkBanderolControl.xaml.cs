/*
 * Code-behind for the watermark banner control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace MiraLor.Banderols.UI.MonetizationWatermarkBanderol
{
    /// <summary>
    /// Interaction logic for MonetizationWatermarkBanderolControl.xaml
    /// </summary>
    public partial class MonetizationWatermarkBanderolControl : UserControl
    {
        public MonetizationWatermarkBanderolControl()
        {
            InitializeComponent();
        }
    }
}
