/*
 * Holds the first day and the number of week rows the month view shows, as bindable properties;
 * ShowDate sets the day first, then the count, and each raises a change notification only when its
 * value differs.
 */
using System;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.ScheduleView.ViewModels;

internal class MonthsViewModel : BindableBase, IMonthsViewModel
{
    public MonthsViewModel()
    {
    }

    private DateOnly firstVisibleDay;

    public DateOnly FirstVisibleDay
    {
        get => firstVisibleDay;
        set => SetProperty(ref firstVisibleDay, value);
    }

    private int visibleWeeksCount;

    public int VisibleWeeksCount
    {
        get => visibleWeeksCount;
        set => SetProperty(ref visibleWeeksCount, value);
    }

    public void ShowDate(DateOnly date, int visibleWeeksCount)
    {
        FirstVisibleDay = date;
        VisibleWeeksCount = visibleWeeksCount;
    }
}
