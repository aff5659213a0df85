/*
 * Immutable pair of flags telling EventDatasetUtils whether to load each event's reminders and
 * attendees.
 */
namespace OfficeSuite.Calendar.Core.Data
{
    public class DataSetOptions
    {
        public DataSetOptions(bool includeReminders, bool includeAttendees)
        {
            this.IncludeReminders = includeReminders;
            this.IncludeAttendees = includeAttendees;
        }

        public bool IncludeReminders { get; }

        public bool IncludeAttendees { get; }
    }
}
