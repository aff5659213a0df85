/*
 * Contract for the reverse direction: building one EventDataset from Ical.Net events plus an
 * entity tag, an ICS URI and a folder id.
 */
using OfficeSuite.Organizer.Core.Interfaces;
using Ical.Net.CalendarComponents;
using OfficeSuite.Calendar.Storage.Data;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;

namespace OfficeSuite.Calendar.Core.Adapters.ToCalNet;
public interface IEventDatasetAdapterFactory
{
    EventDataset CreateAdapter(IEnumerable<Ical.Net.CalendarComponents.CalendarEvent> events, string eTag, string icsUri, ulong folderId);
}
