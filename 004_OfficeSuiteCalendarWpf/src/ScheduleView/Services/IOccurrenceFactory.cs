namespace OfficeSuite.Calendar.Wpf.ScheduleView.Services
{
    using System.Collections.Generic;
    using OfficeSuite.Calendar.Storage.Entities;
    using OfficeSuite.Organizer.Common;

    /// <summary>
    /// Provides the service for creating occurrences.
    /// </summary>
    public interface IOccurrenceFactory
    {
        /// <summary>
        /// Creates the occurrences.
        /// </summary>
        /// <param name="occurrenceInfos">The occurrence infos.</param>
        /// <param name="forceReadOnly">if set to <c>true</c> [force read only].</param>
        /// <returns>The occurrences.</returns>
        IEnumerable<Occurrence> CreateOccurrences(IReadOnlyList<OccurrenceInfo> occurrenceInfos, bool forceReadOnly);
    }
}
