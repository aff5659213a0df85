using System.Windows;
using System.Windows.Controls;
using MiraLor.Controls;
using MiraLor.Utilities;
using MiraLor.Windows.Actions;
using MiraLor.Windows.Commands.Specialized;
using MiraLor.Wpf.Services.Helpers;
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
