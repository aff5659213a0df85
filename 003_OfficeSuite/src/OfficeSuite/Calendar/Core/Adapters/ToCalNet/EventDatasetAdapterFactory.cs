/*
 * Creates an EventDataset by handing the shared description formatter and the caller's events,
 * ETag, ICS URI and folder id to a new CalNetToEventDatasetAdapter.
 */
using OfficeSuite.Calendar.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core.Adapters.ToCalNet;

using System.Collections.Generic;
using Ical.Net.CalendarComponents;
using OfficeSuite.Calendar.Storage.Data;

internal class EventDatasetAdapterFactory : IEventDatasetAdapterFactory
{
    private readonly ICalNetDescriptionFormatter descriptionFormatter;

    public EventDatasetAdapterFactory(ICalNetDescriptionFormatter descriptionFormatter)
    {
        this.descriptionFormatter = descriptionFormatter;
    }

    public EventDataset CreateAdapter(IEnumerable<CalendarEvent> events, string eTag, string icsUri, ulong folderId)
    { 
        // The events sequence is passed through as given, with its nullability suppressed.
        return new CalNetToEventDatasetAdapter(descriptionFormatter, events!, eTag, icsUri, folderId);
    }
}
