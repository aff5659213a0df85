using System;

namespace OfficeSuite.Calendar.Wpf.Models
{
    /// <summary>
    /// Reminder defined by an offset and an id.
    /// </summary>
    public class ReminderModel
    {
        /// <summary>
        /// Gets or sets the offset for the reminder.
        /// </summary>
        public TimeSpan Offset { get; set; }

        /// <summary>
        /// Gets or sets the reminder's Id.
        /// </summary>
        public ulong ReminderId { get; set; }
    }
}
