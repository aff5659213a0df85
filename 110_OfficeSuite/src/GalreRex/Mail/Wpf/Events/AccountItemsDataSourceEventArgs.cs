/*
 * Carries an AccountItemsDataSource as the payload of an event.
 */
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Organizer.Wpf.Events
{
	public class AccountItemsDataSourceEventArgs
	{
		public AccountItemsDataSource DataSource { get; set; }
	}
}
