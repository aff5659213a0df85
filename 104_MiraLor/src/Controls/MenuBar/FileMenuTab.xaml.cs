/*
 * Code-behind for the file menu tab; its constructor only loads the XAML-defined content through
 * InitializeComponent and adds no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen;
using QuareFen.Wpf.Controls.MenuItems;
using MiraLor.Utils;
using MiraLor.Utils.Products;

namespace MiraLor.Controls.MenuBar
{
    /// <summary>
    /// Interaction logic for FileMenuTab.xaml
    /// </summary>
    public partial class FileMenuTab
    {
        public FileMenuTab()
        {
            InitializeComponent();
        }
    }
}
