/*
 * Code-behind for the mail ribbon; it only loads its XAML.
 */
using System.Windows;

namespace OfficeSuite.Organizer.App.Views.Ribbon
{
	public partial class MailFluentRibbon
	{
		public MailFluentRibbon()
		{
			InitializeComponent();
		}
	}
}
