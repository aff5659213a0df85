using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.DataTypes;

namespace OfficeSuite.Calendar.Core.Messages
{
    /// <summary>
    /// The <see cref="OfficeSuite.Calendar.Core.Reactive.Message{T}" /> action pushing an item that was updated.
    /// </summary>
    /// <seealso cref="OfficeSuite.Calendar.Core.Messages.CalendarEventDatasetAction" />
    public class CalendarEventUpdatedAction : CalendarEventDatasetAction
    {
        /// <summary>
        /// Gets or sets the properties for which the value has been updated.
        /// </summary>
        /// <value>
        /// The properties for which the value has been updated.
        /// </value>
        public HashSet<string> UpdatedProperties { get; set; }
    }
}
