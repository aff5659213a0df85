namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;

/// <summary>
/// A view model that shows a period of the schedule view: the days view's (IDaysViewModel) or the
/// months view's (IMonthsViewModel). The view definitions take it for the period that they format.
/// </summary>
public interface ITimePeriodViewModel
{
}
