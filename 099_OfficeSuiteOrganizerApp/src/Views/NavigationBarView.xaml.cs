/*
 * Code-behind for the navigation bar view. The constructor only loads its XAML markup.
 */
using System.Windows;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Organizer.App.Views
{
	/// <summary>
	/// Interaction logic for NavigationBarView.xaml
	/// </summary>
	public partial class NavigationBarView : UserControlBase
	{
		public NavigationBarView()
		{
			InitializeComponent();
		}
	}
}
