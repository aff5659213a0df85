using System.Collections.Generic;
using GalreRex.Calendar.Storage.DataTypes;

namespace GalreRex.Calendar.Core.Messages
{
    /// <summary>
    /// The <see cref="GalreRex.Calendar.Core.Reactive.Message{T}" /> action pushing an item that was updated.
    /// </summary>
    /// <seealso cref="GalreRex.Calendar.Core.Messages.CalendarEventDatasetAction" />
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
