using System.Windows;
using System.Windows.Controls;
using MiraLor.Controls;
using OfficeSuite.Localization.Resources;

namespace MiraLor.Controls;

/// <summary>
/// Interaction logic for SideBarOptionGrid.xaml
/// </summary>
public partial class SideBarOptionGrid
{
	/// <summary>
	/// Grid whose layout comes entirely from its XAML.
	/// </summary>
	public SideBarOptionGrid()
	{
		InitializeComponent();
	}
}
