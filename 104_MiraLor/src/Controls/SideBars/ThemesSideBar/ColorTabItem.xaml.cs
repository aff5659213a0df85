/*
 * Code-behind for a TabItem in the themes side bar; its constructor only loads the XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using MiraLor.ViewModels;

namespace MiraLor.Controls.SideBars.ThemesSideBar
{
    /// <summary>
    /// Interaction logic for ColorTabItem.xaml
    /// </summary>
    public partial class ColorTabItem : TabItem
    {
        public ColorTabItem()
        {
            InitializeComponent();
        }
    }
}
