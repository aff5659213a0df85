/*
 * Tools ribbon tab built on LazyMenuItem, with its content defined in XAML.
 */
using System.Windows.Controls;
using QuareFen.Wpf.Controls.MenuItems;

namespace OfficeSuite.Organizer.App.Views.Ribbon.Tabs;

public partial class ToolsTab : LazyMenuItem
{
    public ToolsTab()
    {
        InitializeComponent();
    }
}
