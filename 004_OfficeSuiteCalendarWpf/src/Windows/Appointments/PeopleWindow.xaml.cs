/*
 * Dialog hosting the people editor; its discard button just closes the window.
 */
using QuareFen.Wpf.Dialogs;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.Windows.Appointments
{
	public partial class PeopleWindow : DialogWindow2
	{
		public PeopleWindow()
		{
			InitializeComponent();
		}

		private void DiscardButtonOnClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
