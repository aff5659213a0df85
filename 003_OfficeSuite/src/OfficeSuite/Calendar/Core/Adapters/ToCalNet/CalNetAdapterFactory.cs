/*
 * Builds Ical.Net calendars from stored calendar events or event datasets. Each call constructs a
 * new EventDatasetToCalNetAdapter with the injected HTML-to-text converter and logger, and the
 * public CreateAdapter overloads return that adapter as a Calendar. The single-dataset overloads
 * wrap the dataset in a one-element collection. When the caller gives no options callback, they
 * pass a no-op one. The selector overloads do not return the calendar. They walk the adapter's
 * IdEventMap and project each event id with its Ical.Net event through the caller's selector.
 */
using Ical.Net.CalendarComponents;
using OfficeSuite.Calendar.Core.Adapters;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Storage.Data;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;
using ILogger = OfficeSuite.Framework.ILogger;
using IHtmlToTextConverter = OfficeSuite.Organizer.Core.Interfaces.IHtmlToTextConverter;

namespace OfficeSuite.Calendar.Core.Adapters.ToCalNet;  
using Calendar = Ical.Net.Calendar;

class CalNetAdapterFactory(IHtmlToTextConverter htmlToTextConverter, ILogger logger) : ICalNetAdapterFactory
{
    public EventDatasetToCalNetAdapter CreateAdapterInternal(CalendarEvent calendarEvent)
    {
        return new EventDatasetToCalNetAdapter(htmlToTextConverter, calendarEvent, logger);
    }

    public EventDatasetToCalNetAdapter CreateAdapterInternal(IEnumerable<EventDataset> datasets, Action<IEventToCalNetAdapterBuilder> options)
    {
        return new EventDatasetToCalNetAdapter(htmlToTextConverter, datasets, options, logger);
    }

    public Calendar CreateAdapter(CalendarEvent calendarEvent)
    {
        return CreateAdapterInternal(calendarEvent);
    }

    public Calendar CreateAdapter(IEnumerable<EventDataset> datasets, Action<IEventToCalNetAdapterBuilder> options)
    {
        return CreateAdapterInternal(datasets, options);
    }

    public Calendar CreateAdapter(EventDataset dataset)
    {
        return CreateAdapter(dataset, _ => { });
    }

    public Calendar CreateAdapter(EventDataset dataset, Action<IEventToCalNetAdapterBuilder> options)
    {
        return CreateAdapter([dataset], options);
    }

    /// <summary>
    /// This is an iterator method, so the adapter is built only when the result is first
    /// enumerated. Each new enumeration builds a fresh adapter and runs options again.
    /// </summary>
    public IEnumerable<TResult> CreateAdapter<TResult>(EventDataset dataset, Action<IEventToCalNetAdapterBuilder> options, Func<ulong, Ical.Net.CalendarComponents.CalendarEvent, TResult> selector)
    {
        var adapter = CreateAdapterInternal([dataset], options);

        foreach (var (eventId, calendarEvent) in adapter.IdEventMap)
        {
            yield return selector(eventId, calendarEvent);
        }
    }

    /// <summary>
    /// Same lazy behaviour as the overload above, but it uses a no-op options callback.
    /// </summary>
    public IEnumerable<TResult> CreateAdapter<TResult>(EventDataset dataset, Func<ulong, Ical.Net.CalendarComponents.CalendarEvent, TResult> selector)
    {
        var adapter = CreateAdapterInternal([dataset], _ => { });

        foreach (var (eventId, calendarEvent) in adapter.IdEventMap)
        {
            yield return selector(eventId, calendarEvent);
        }
    }
}
