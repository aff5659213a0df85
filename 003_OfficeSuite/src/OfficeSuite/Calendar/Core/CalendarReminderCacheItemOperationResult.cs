/*
 * Pairs a reminder cache item with a None, Added, Updated or Removed outcome. Both values sit in a
 * mutable object that starts with None and null.
 */
namespace OfficeSuite.Calendar.Core
{
    public class CalendarReminderCacheItemOperationResult
    {
        public CalendarReminderCacheItemOperationResultType OperationType { get; set; }
        public CalendarReminderCacheItem ReminderItem { get; set; }
        public CalendarReminderCacheItemOperationResult ()
        {

        }
    }

    public enum CalendarReminderCacheItemOperationResultType
    {
        None = 0,
        Added = 1,
        Updated = 2,
        Removed = 3
    }
}
