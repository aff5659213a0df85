/*
 * Backs a popup listing one day's calendar occurrences. The constructor formats the day number,
 * the abbreviated month and the weekday name in the localization culture, and subscribes to
 * dataset events when change tracking is requested. Callers fill the list through AddItems, which
 * sorts the occurrences and wraps each in an OccurrencePopupViewModel. A dataset event reloads the
 * same day through the occurrence loader, clears the list and refills it the same way. Dispose
 * removes the subscription, so an instance created with tracking should be disposed when the popup
 * closes.
 */
using System.Collections.ObjectModel;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Calendar.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Mvvm;
using QuareFen.Core.Contracts.Interfaces;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Calendar.Wpf.Popups.ViewModels;

public class EventListPopupViewModel : BindableBase, IDisposable
{
    private readonly ILogger logger;
    private readonly IApplication application;
    private readonly ICalendarDatasetEventListener calendarDatasetEventListener;
    private readonly IOccurrenceLoader occurrenceLoader;
    private readonly DateTime dateTime;
    /// <summary>
    /// Records whether the constructor subscribed, so Dispose unsubscribes only in that case.
    /// </summary>
    private readonly bool trackDataChanges;

    public EventListPopupViewModel(ILogger logger, IApplication application, ILocalizationService localizationService, ICalendarDatasetEventListener calendarDatasetEventListener, IOccurrenceLoader occurrenceLoader, DateTime dateTime, bool trackDataChanges, ScheduleViewModel2 scheduleViewModel)
    {
        this.logger = logger;
        this.application = application;
        this.calendarDatasetEventListener = calendarDatasetEventListener;
        this.occurrenceLoader = occurrenceLoader;
        ScheduleViewModel = scheduleViewModel;
        Occurrences = new ObservableCollection<OccurrencePopupViewModel>();
        this.dateTime = dateTime;
        this.trackDataChanges = trackDataChanges;

        Day = dateTime.Day;
        // The "MMM" format gives the culture's abbreviated month name, for example "Mar" in an
        // English culture.
        Month = dateTime.ToString("MMM", localizationService.CultureInfo);
        DayOfWeek = localizationService.CultureInfo.DateTimeFormat.GetDayName(dateTime.DayOfWeek);

        if (trackDataChanges)
        {
            calendarDatasetEventListener.DatasetEvent += CalendarDatasetEventListener_DatasetEvent;
        }
    }

    public ObservableCollection<OccurrencePopupViewModel> Occurrences { get; }

    public ScheduleViewModel2 ScheduleViewModel { get; }

    /// <summary>
    /// All-day items come first, because sorting a bool in descending order puts true before false.
    /// Then come earlier starts, and on equal starts the longer span first; for example, an all-day
    /// item, 9:00–11:00 and 9:00–10:00 sort in that order.
    /// </summary>
    private IEnumerable<Occurrence> OrderAppointments(IEnumerable<Occurrence> items) =>
        items.OrderByDescending(i => i.AllDayEvent)
             .ThenBy(i => i.TimeSpan.Start)
             .ThenByDescending(i => i.TimeSpan.End - i.TimeSpan.Start);

    private void CalendarDatasetEventListener_DatasetEvent(object? sender, List<CalendarEventDatasetAction> e)
    {
        // An event handler cannot await, so the reload is started here and handed to Forget with
        // the logger. The action list in e is not read, because the whole day is reloaded.
        OnDatasetEventAsync().Forget(logger);
    }

    private async Task OnDatasetEventAsync()
    {
        // Loads only this popup's date, since start and end are the same day, with both flags
        // false. The list is cleared only after the await, so the old items stay until the new
        // ones arrive.
        var result = await occurrenceLoader.LoadAsync(DateOnly.FromDateTime(dateTime), DateOnly.FromDateTime(dateTime), false, false);
        Occurrences.Clear();
        AddItems(result);
    }

    public void AddItems(IEnumerable<Occurrence> items)
    {
        var viewModels = OrderAppointments(items).Select(o => new OccurrencePopupViewModel(application, o));
        Occurrences.AddRange(viewModels);
    }

    public int Day { get; }

    public string Month { get; }

    public string DayOfWeek { get; }

    #region IDisposable

    private bool disposedValue;

    protected virtual void Dispose(bool disposing)
    {
        // The disposedValue flag turns repeated Dispose calls into no-ops.
        if (!disposedValue)
        {
            if (disposing)
            {
                if (trackDataChanges)
                {
                    calendarDatasetEventListener.DatasetEvent -= CalendarDatasetEventListener_DatasetEvent;
                }
            }

            disposedValue = true;
        }
    }
    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
    }

    #endregion
}
