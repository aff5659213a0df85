/*
 * Code-behind for a Telerik context menu whose content is declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace MiraLor.Controls
{
    public partial class CropContextMenu : RadContextMenu
    {
        public CropContextMenu()
        {
            // Builds the markup-defined items; the menu has none without it.
            this.InitializeComponent();
        }
    }
}
