/*
 * Day-based schedule view model that exposes the shown days, shows a given set of days, and
 * scrolls to a time of day. It also maps a selected period from old days onto new ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;

public interface IDaysViewModel : ITimePeriodViewModel, INotifyPropertyChanged
{
    IReadOnlyList<DateOnly> Days { get; }

    DateTimeSpan GetUpdatedSelectionPeriod(
        DateTimeSpan selectedPeriod,
        IReadOnlyList<DateOnly> oldDays,
        IReadOnlyList<DateOnly> days);

    void ShowDays(DateOnly[] days);

    void ScrollDayView(TimeOnly time);
}
