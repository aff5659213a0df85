/*
 * Contract for one calendar account, extending the general account, naming and disposal contracts.
 * It raises events when datasets are created, updated or deleted, when alarms fire or change, when
 * events are indexed, and when synchronization completes. It exposes its work through separate
 * services for folders, events, commands, alarms, invitations, settings, search, free/busy and
 * occurrences. Several members are redeclared with new so that they carry calendar-specific types
 * in place of the base ones. Its own methods open a folder, propose or decline new times, import a
 * calendar stream, and replace basic or OAuth credentials.
 */
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Credentials;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.OAuth2;
using OfficeSuite.Storage.Data;
using System.IO;
using System.Text;
using ICalendarEvent = OfficeSuite.Organizer.Core.Interfaces.ICalendarEvent;

namespace OfficeSuite.Calendar.Core;

public interface ICalendarAccount : IAccount, INamedObject, IDisposable
{
    event EventHandler<CalendarEventDatasetCreatedAction>? EventDatasetCreated;
    event EventHandler<CalendarEventDatasetDeletedAction>? EventDatasetDeleted;
    event EventHandler<CalendarEventDatasetUpdatedAction>? EventDatasetUpdated;
    event EventHandler<CalendarEventSynchronizedAction>? CalendarEventSynchronized;
    event EventHandler<CalendarOperationSuccessfullyExecutedEventArgs>? CalendarOperationSuccessfullyExecuted;
    event EventHandler<CalendarAlarmsTriggeredAction>? AlarmsTriggered;
    event EventHandler<CalendarAlarmsUpdatedEventArgs>? AlarmsUpdated;
    event EventHandler<CalendarAlarmsRemovedEventArgs>? AlarmsRemoved;
    event EventHandler<CalendarEventIndexedEventArgs>? EventIndexed;
    event EventHandler<SynchronizationCompletedEventArgs>? SynchronizationCompleted;
    /// <summary>
    /// Declared with new, so this is a distinct member from the base event. Which one a handler
    /// attaches to depends on the reference type used to subscribe.
    /// </summary>
    new event EventHandler<FolderSynchronizationCompleted>? FolderSynchronizationCompleted;
    event EventHandler<EmailCreatedEventArgs>? InvitationEmailCreated;
    string CalendarName { get; }
    CalendarAccountType CalendarAccountType { get; }
    /// <summary>
    /// The new modifier hides the base Folders member and gives it the calendar folder service
    /// type.
    /// </summary>
    new IFolderDataService Folders { get; }
    IEventDataService Events { get; }
    ICalendarCommandsService Commands { get; }
    IAlarmsService Alarms { get; }
    IInvitationsService Invitations { get; }
    ICalendarAccountSettings Settings { get; }
    ISearchService Search { get; }
    new IFreeBusyDataService FreeBusy { get; }
    new IOccurrencesDataService Occurrences { get; }
    int CurrentFolderId { get; }
    bool IsAccountMigratable { get; }
    bool CanManipulateFolders { get; }
    bool ProcessMailInvitations { get; }
    string EmailAddress { get; }
    new IAppointmentLightDataService AppointmentLightDataService { get; }

    Task OpenFolder(ulong folderId, CancellationToken cancellationToken = default);
    /// <summary>
    /// The recurrence id picks the occurrence for which the new start and end are proposed.
    /// </summary>
    void ProposeUpdate(string componentIdentifier, ulong folderId, DateTime newStartDate, DateTime newEndDate, long recurrenceId);
    void ImportCalendar(Stream stream, Encoding encoding, IEnumerable<string> senders);
    void DeclineProposal(ICalendarEvent iCalEvent, string comment, string proposerEmail, string proposerDisplayName, string accountEmail);
    void UpdateCredentials(string newUserName, string newPassword);
    void UpdateOAuthCredentials(string username, OAuthResult oAuthResult);
    bool IsFolderTreeSyncPending();
}
