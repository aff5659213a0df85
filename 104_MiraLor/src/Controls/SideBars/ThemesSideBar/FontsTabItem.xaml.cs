/*
 * Tab item whose content comes entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.SideBars.ThemesSideBar;

public partial class FontsTabItem : TabItem
{
	public FontsTabItem()
	{
		this.InitializeComponent();
	}
}
