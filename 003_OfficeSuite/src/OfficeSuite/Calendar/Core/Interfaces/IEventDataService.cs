using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Tasks;
using System.IO;

namespace OfficeSuite.Calendar.Core.Interfaces;

/// <summary>
/// Main read and write entry point for events of an account. Datasets group an event with its
/// related data, and lookups return null when nothing matches.
/// </summary>
public interface IEventDataService
{
    /// <summary>
    /// Get calendar event by event uid and recurrence id
    /// </summary>
    /// <param name="eventUid"></param>
    /// <param name="recurrenceId"></param>
    /// <returns></returns>
    CalendarEvent? GetCalendarEvent(string eventUid, long recurrenceId);

    /// <summary>
    /// Get event datasets by event component identifier
    /// </summary>
    /// <param name="componentId"></param>
    /// <returns></returns>
    IEnumerable<EventDataset> GetEventDatasets(string componentId);

    /// <summary>
    /// Get event dataset by event component identifier and folder id
    /// </summary>
    /// <param name="componentIdentifier">Event component identifier</param>
    /// <param name="folderId">Event folder id</param>
    /// <returns></returns>
    EventDataset? GetEventDataset(string componentIdentifier, ulong folderId);

    /// <summary>
	/// Get event collection by folder id
	/// </summary>
	/// <param name="folderId"></param>
	/// <returns></returns>
    IEnumerable<EventDataset> GetEventDatasets(ulong folderId);

    /// <summary>
    /// Get event by event id
    /// </summary>
    /// <param name="identifier"></param>
    /// <returns></returns>
    EventDataset? GetEventDataset(ulong identifier);

    /// <summary>
    /// Get meeting(s)
    /// </summary>
    /// <param name="eventUid"></param>
    IEnumerable<ICalendarEvent> GetMeeting(string eventUid);

    /// <summary>
	/// Get meeting by its UID
	/// </summary>
	/// <param name="eventUid">Event UID</param>
	/// <returns>An event if the UID match found; otherwise <see langword="null"/>.</returns>
    ICalendarEvent? GetMeeting(string eventUid, long recurrenceId);

    /// <summary>
	/// Gets the event with the given event id and recurrence id from the local storage and returns
	/// a meeting that satisfies the <see cref="ICalendarEvent"/>.
	/// </summary>
	/// <param name="eventId">The event id.</param>
	/// <param name="recurrenceId">The recurrence id.</param>
	/// <returns></returns>
    ICalendarEvent? GetMeeting(ulong eventId, long recurrenceId);

    /// <summary>
    /// By default the copies receive new UIDs. Passing false keeps the source UIDs, so the same UID
    /// can then exist in more than one folder.
    /// </summary>
    void CopyEvents(IEnumerable<EventDataset> eventDatasets, Folder destinationFolder, bool generateNewUid = true);

    /// <summary>
    /// Create event
    /// </summary>
    /// <param name="dataset">Event dataset.</param>
    /// <param name="sendEmail">if set to <c>true</c> [send email].</param>
    /// <returns></returns>
    bool CreateEvent(EventDataset dataset, bool sendEmail);

    /// <summary>
    /// Update event
    /// </summary>
    /// <param name="dataset">Event dataset.</param>
    /// <param name="sendEmailOptions">Bulk update options indicating which events should be updated and whether e-mails should be sent.</param>
    /// <returns></returns>
    bool UpdateEvents(EventDataset dataset, SendEmailOptions sendEmailOptions);

    /// <summary>
    /// Deletes an event.
    /// </summary>
    /// <param name="dataset">Event dataset.</param>
    /// <param name="sendEmail">Specifies whether to send an e-mail.</param>
    bool MarkEventsAsDeleted(EventDataset dataset, bool sendEmail);

    /// <summary>
    /// Updates the participation status of an attendee by event id.
    /// </summary>
    /// <param name="eventId">The event id.</param>
    /// <param name="recurrenceId">The Id of the occurrence.</param>
    /// <param name="participationStatus">The new attendee participation status.</param>
    /// <param name="sendEmail">Specifies whether an email should be sent to the organizer.</param>
    /// <returns><see langword="true"/> if the attendee's participation is updated, otherwise <see langword="false"/>.</returns>
    bool UpdateAttendeeStatusByEventId(ulong eventId, long recurrenceId, ParticipationStatus participationStatus, bool sendEmail);

    /// <summary>
    /// Updates event's selected start date and end date.
    /// </summary>
    /// <param name="invitationUid"></param> The invitation unique id.
    /// <param name="recurrenceId"></param> The recurrence id of the occurence.
    /// <param name="newStartDate"></param> The new start date.
    /// <param name="newEndDate"></param> The new end date.
    /// <param name="attendees"></param> The attendees.
    /// <returns></returns>
    bool UpdateEventTime(string invitationUid, long recurrenceId, DateTime newStartDate, DateTime newEndDate, IEnumerable<IAttendee> attendees);

    /// <summary>
    /// Deletes event locally without any events about that or send emails.
    /// </summary>
    /// <param name="datasets">Event datasets to delete.</param>
    void DeleteSilently(IEnumerable<EventDataset> datasets);

    /// <summary>
    /// Save stream as part of calendar in local storage and generate appropriate events.
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="folder"></param>
    IEnumerable<EventDataset> SaveStreamAsCalendar(Stream stream, Folder folder);

    /// <summary>
    /// Get datasets from stream
    /// </summary>
    IEnumerable<EventDataset> GetDatasetFromStream(Stream stream, Folder folder);

    /// <summary>
    /// Imports the specified iCalendar events in our local storage and email server.
    /// </summary>
    /// <param name="iCalendar">The iCalendar object.</param>
    void ImportEvents(Ical.Net.Calendar iCalendar, ulong destinationFolderId, ImportOptions importOptions, IProgressReportObserver progressReportObserver, bool runSynchronization = false);

    /// <summary>
    /// Overload taking datasets that are already built. runSynchronization defaults to false, so
    /// nothing is synchronized after the import unless the caller asks for it.
    /// </summary>
    void ImportEvents(List<EventDataset> eventDatasets, ulong destinationFolderId, ImportOptions importOptions, IProgressReportObserver progressReportObserver, bool runSynchronization = false);

    /// <summary>
    /// Creates the specified meeting object into an event and saves it on the device.
    /// </summary>
    /// <param name="calendarEvent">The meeting object.</param>
    /// <param name="folderId">The folder id.</param>
    /// <returns></returns>
    EventDataset CreateMeeting(ICalendarEvent calendarEvent, ulong folderId);

    /// <summary>
    /// Get componentIds for import.
    /// </summary>
    /// <param name="existingComponentIds">Existing component ids.</param>
    /// <param name="componentIds">Component ids.</param>
    /// <param name="destinationFolderId">Destination folder id.</param>
    /// <param name="importOptions">Import options.</param>
    /// <returns></returns>
    IReadOnlyList<string> GetComponentIdsForImport(HashSet<string> existingComponentIds, IEnumerable<string> componentIds, ulong destinationFolderId, ImportOptions importOptions);

    /// <summary>
    /// Gets component ids from the specified folder.
    /// </summary>
    /// <param name="folderId">Folder id.</param>
    /// <returns>Existing component ids.</returns>
    HashSet<string> GetComponentIds(ulong folderId);

    /// <summary>
    /// Gets calendar event by id
    /// </summary>
    public CalendarEvent? GetCalendarEvent(ulong id);
}
