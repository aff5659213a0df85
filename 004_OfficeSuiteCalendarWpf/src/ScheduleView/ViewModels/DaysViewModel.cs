/*
 * Holds the days that the day-based schedule views show, with today at first, and the time the day
 * view should scroll to, all as bindable properties. GetUpdatedSelectionPeriod decides how the
 * selection follows a change of shown days. It uses GetSelectionDateOnlyDays to list the whole
 * days a selection covers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.ScheduleView.ViewModels;


internal class DaysViewModel : BindableBase, IDaysViewModel
{
	public DaysViewModel()
	{
		Days = new List<DateOnly> { DateOnly.FromDateTime(DateTime.Today) };
	}

	private IReadOnlyList<DateOnly> days;
	public IReadOnlyList<DateOnly> Days
	{
		get => days;
		set => SetProperty(ref days, value);
	}

    public void ShowDays(DateOnly[] days)
    {
        // ToList copies the array, so later changes to the caller's array do not reach Days.
        Days = days.ToList();
    }

    public DateTimeSpan GetUpdatedSelectionPeriod(
        DateTimeSpan selectedPeriod,
        IReadOnlyList<DateOnly> oldDays,
        IReadOnlyList<DateOnly> days)
    {
        // A selection whose days are all still shown stays as it is.
        if (days.Count == 0 || GetSelectionDateOnlyDays(selectedPeriod).All(d => days.Contains(d)))
        {
            return selectedPeriod;
        }

        // Otherwise it keeps its place among the shown days: Wednesday selected, the next week
        // shown, that week's Wednesday is selected.
        int shift = days[0].DayNumber - (oldDays.Count > 0 ? oldDays[0] : DateOnly.FromDateTime(selectedPeriod.Start)).DayNumber;
        return new DateTimeSpan(selectedPeriod.Start.AddDays(shift), selectedPeriod.End.AddDays(shift));
    }

    private IReadOnlyList<DateOnly> GetSelectionDateOnlyDays(DateTimeSpan selectedPeriod)
    {
        var startDay = DateOnly.FromDateTime(selectedPeriod.Start.Date);
        var endDay = DateOnly.FromDateTime(selectedPeriod.End.Date);

        // An end exactly at midnight after a non-empty span belongs to the previous day: 00:00 to
        // the next 00:00 covers one day, while a zero-length selection at midnight still counts
        // its own day.
        if (selectedPeriod.EndIsStartOfDay)
        {
            if (selectedPeriod.Interval.Ticks > 0)
            {
                endDay = endDay.AddDays(-1);
            }
        }

		var length = endDay.DayNumber - startDay.DayNumber + 1;
		return Enumerable.Range(0, length)
			.Select(startDay.AddDays)
			.ToList();
    }

	private TimeOnly? viewportShowTime;
	public TimeOnly? ViewportShowTime
	{
		get => viewportShowTime;
		set => SetProperty(ref viewportShowTime, value);
	}

    public void ScrollDayView(TimeOnly time)
    {
        ViewportShowTime = time;
    }
}
