using MiraLor.Controls;
using MiraLor.ViewModels;
using OfficeSuite.Localization.Resources;

namespace MiraLor.Controls;

/// <summary>
/// Interaction logic for ArrowsView.xaml
/// </summary>
public partial class ArrowsView
{
	/// <summary>
	/// Arrow style panel; all content is defined in XAML.
	/// </summary>
	public ArrowsView()
	{
		InitializeComponent();
	}
}
