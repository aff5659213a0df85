/*
 * Calendar ribbon tab, a lazy menu item that only loads its XAML.
 */
using System.Windows;
using QuareFen.Wpf.Controls.MenuItems;

namespace OfficeSuite.Organizer.App.Views.Ribbon.Tabs
{
	public partial class CalendarTab : LazyMenuItem
	{
		public CalendarTab()
		{
			InitializeComponent();
		}
	}
}
