/*
 * Month-based schedule view model that shows a date across a requested number of weeks and reports
 * the first visible day and the week count.
 */
using System;
using System.ComponentModel;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;

public interface IMonthsViewModel : ITimePeriodViewModel, INotifyPropertyChanged
{
    DateOnly FirstVisibleDay { get; }

    int VisibleWeeksCount { get; }

    void ShowDate(DateOnly date, int visibleWeeksCount);
}
