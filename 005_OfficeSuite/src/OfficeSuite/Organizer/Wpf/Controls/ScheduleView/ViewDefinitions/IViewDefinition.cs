/*
 * Describes a schedule view's visible interval, its length in days, a range display string, and
 * moving to the selection.
 */
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions;

public interface IViewDefinition
{
    void GoToSelection();

    DateTimeSpan Interval { get; }

    int PeriodDaysLength { get; }

    string CurrentVisibleRangeString { get; }
}
