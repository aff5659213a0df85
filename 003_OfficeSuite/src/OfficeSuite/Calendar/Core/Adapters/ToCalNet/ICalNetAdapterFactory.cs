/*
 * Contract for turning stored calendar events or event datasets into Ical.Net calendars. Optional
 * builder callbacks can adjust the organizer, attendees and method. The selector overloads project
 * each event id, paired with its Ical.Net event, into a caller-chosen result instead of returning
 * the calendar.
 */
using Ical.Net.CalendarComponents;
using OfficeSuite.Calendar.Storage.Data;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;

namespace OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using Calendar = Ical.Net.Calendar;

public interface ICalNetAdapterFactory
{
    Calendar CreateAdapter(CalendarEvent calendarEvent);
    Calendar CreateAdapter(EventDataset dataset);
    Calendar CreateAdapter(EventDataset dataset, Action<IEventToCalNetAdapterBuilder> options);
    Calendar CreateAdapter(IEnumerable<EventDataset> datasets, Action<IEventToCalNetAdapterBuilder> options);
    IEnumerable<TResult> CreateAdapter<TResult>(EventDataset dataset, Func<ulong, Ical.Net.CalendarComponents.CalendarEvent, TResult> selector);
    IEnumerable<TResult> CreateAdapter<TResult>(EventDataset dataset, Action<IEventToCalNetAdapterBuilder> options, Func<ulong, Ical.Net.CalendarComponents.CalendarEvent, TResult> selector);
}
