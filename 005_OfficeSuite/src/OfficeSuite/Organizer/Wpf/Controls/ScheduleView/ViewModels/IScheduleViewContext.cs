/*
 * Gives schedule views the first day of the selected period, the week start day, and the work
 * shift definition.
 */
using System;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;

public interface IScheduleViewContext
{
    DateOnly SelectedPeriodFirstDay { get; }

    DayOfWeek FirstDayOfWeek { get; }

    IWorkShiftDefinition WorkShiftDefinition { get; }
}
