/*
 * Drop context that carries no data and no target node.
 */
namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
	internal class CalendarEventsDropContext : IDropContext
	{
        public object DropData => null;

        public AccountItemNode Node => null;
    }
}
