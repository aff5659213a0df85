using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;

/// <summary>
/// Supplies calendar occurrences for the visible date range of the schedule view.
/// </summary>
public interface IOccurrenceLoader
{
    /// <summary>
    /// Load all occurrences between required range.
    /// </summary>
    Task<IEnumerable<Occurrence>> LoadAsync(DateOnly start, DateOnly end, bool loadFromAllFolders, bool forceReadOnly);
}
