/*
 * Reads and writes calendar events that are stored as datasets, where a dataset is a group of
 * events sharing one component identifier. Reads go through DatasetProvider, and the events it
 * returns are wrapped as OsmCalendarEvent adapters by calNetAdapterFactory. Writes go through the
 * client dataset service, which fills in the organizer first, or through the inbox dataset service
 * for copies and forced updates; most successful writes then start a background client-to-server
 * sync. Import turns iCalendar data into one dataset per UID and picks, by ImportOptions, which
 * datasets are inserted, which replace stored ones and which are skipped. The account type is read
 * once at construction and decides the Graph flag given to every adapter and the Graph-only
 * fallback lookup in GetMeeting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ical.Net;
using Ical.Net.Serialization;
using QuareFen.Core;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.Serialization;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Protocols.Graph;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer;
using OfficeSuite.Calendar.Core.Sync.Services.Data.InboxToClient;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Data;

// ReSharper disable InconsistentNaming

namespace OfficeSuite.Calendar.Core.Services;

public class EventDataService : IEventDataService
{
    /// <summary>
    /// Only stores its dependencies, apart from reading the calendar account type from the settings
    /// service once, so a later change to that setting is not seen by this instance.
    /// </summary>
    public EventDataService(
        IClientDatasetService datasetService,
        IInboxDatasetService inboxDatasetService,
        IDatasetProvider datasetProvider,
        ICalendarCommandsExecutor commandsExecutor,
        ILogger logger,
        IAccountSettingsService accountSettingsService,
        IAccountEmailAddressService accountEmailAddressService,
        IDatasetRecurrenceService datasetRecurrenceService,
        ICalNetAdapterFactory calNetAdapterFactory,
        ICalendarLoader calendarLoader,
        IEventDatasetAdapterFactory eventDatasetAdapterFactory,
        ICalendarAccountDbContext dbContext,
        ICalendarAccountSettings calendarAccountSettings
    )
    {
        DatasetService = datasetService;
        InboxDatasetService = inboxDatasetService;
        DatasetProvider = datasetProvider;
        CommandsExecutor = commandsExecutor;
        Logger = logger;
        AccountSettingsService = accountSettingsService;
        AccountEmailAddressService = accountEmailAddressService;
        DatasetRecurrenceService = datasetRecurrenceService;
        this.calNetAdapterFactory = calNetAdapterFactory;
        this.calendarLoader = calendarLoader;
        this.eventDatasetAdapterFactory = eventDatasetAdapterFactory;
        this.dbContext = dbContext;
        this.calendarAccountSettings = calendarAccountSettings;
        calendarAccountType = accountSettingsService.GetValue<CalendarAccountType>(
            CalendarAccountSettingsDefinitions.CalendarAccountType
        );
    }

    /// <summary>
    /// These services are exposed as protected properties so subclasses that override the virtual
    /// write methods can reach the same providers and services.
    /// </summary>
    protected IClientDatasetService DatasetService { get; }
    protected IInboxDatasetService InboxDatasetService { get; }
    protected IDatasetProvider DatasetProvider { get; }
    protected ICalendarCommandsExecutor CommandsExecutor { get; }
    protected ILogger Logger { get; }
    protected IAccountSettingsService AccountSettingsService { get; }
    protected IAccountEmailAddressService AccountEmailAddressService { get; }
    protected IDatasetRecurrenceService DatasetRecurrenceService { get; }

    private readonly ICalNetAdapterFactory calNetAdapterFactory;
    private readonly ICalendarLoader calendarLoader;
    private readonly IEventDatasetAdapterFactory eventDatasetAdapterFactory;
    protected readonly ICalendarAccountDbContext dbContext;
    private readonly ICalendarAccountSettings calendarAccountSettings;
    /// <summary>
    /// Cached account type; every OsmCalendarEvent built here gets true as its second argument when
    /// this is Graph.
    /// </summary>
    protected readonly CalendarAccountType calendarAccountType;

    /// <summary>
    /// Returns an empty list when no dataset has this component id or the first one found has no
    /// events. Otherwise it returns whatever the adapter factory yields for that dataset, with each
    /// item built by the lambda from an id and a parsed event.
    /// </summary>
    public IEnumerable<ICalendarEvent> GetMeeting(string eventUid)
    {
        IEnumerable<ICalendarEvent> sharedEvents = new List<ICalendarEvent>();
        // Only the first dataset is used when several datasets, for example in different folders,
        // share the component id.
        var foundEventDataset = DatasetProvider.GetByComponentId(eventUid).FirstOrDefault();
        if (foundEventDataset != null && foundEventDataset.Any())
        {
            sharedEvents = calNetAdapterFactory.CreateAdapter(
                foundEventDataset,
                (id, calendarEvent) => new OsmCalendarEvent(
                    calendarEvent,
                    calendarAccountType == CalendarAccountType.Graph
                        || calendarAccountType == CalendarAccountType.Graph,
                    id
                )
            );
        }

        return sharedEvents;
    }

    /// <summary>
    /// Finds the dataset that holds eventId and then the event in it whose RecurrenceId matches. If
    /// no stored event matches, an occurrence is built from the series with CreateOccurrence, whose
    /// second argument tells it whether occurrences reuse the root's remote id. The result is null
    /// only when no dataset holds eventId or no event could be found or built.
    /// </summary>
    public ICalendarEvent GetMeeting(ulong eventId, long recurrenceId)
    {
        ICalendarEvent retEvent = null;
        var dataset = DatasetProvider.GetByEventId(eventId);
        var calendarEvent = dataset?.FirstOrDefault(x => x.RecurrenceId == recurrenceId);
        if (calendarEvent == null && dataset != null)
        {
            calendarEvent = dataset.CreateOccurrence(
                recurrenceId,
                calendarAccountSettings.RecurrenceChildrenHasSameRemoteIdAsRoot
            );
        }

        if (calendarEvent != null)
        {
            // The single event is wrapped in its own one-event EventDataset, so the adapter sees
            // only that event and First takes the adapter built for it.
            retEvent = calNetAdapterFactory.CreateAdapter(
                new EventDataset(
                    new List<CalendarEvent>
                    {
                        calendarEvent
                    }
                ),
                (id, calendarEvent) => new OsmCalendarEvent(
                    calendarEvent,
                    calendarAccountType == CalendarAccountType.Graph
                        || calendarAccountType == CalendarAccountType.Graph,
                    id
                )
            ).First();
        }

        return retEvent;
    }

    /// <summary>
    /// Folder-scoped form of the string overload; returns an empty list when nothing is found.
    /// </summary>
    public IEnumerable<ICalendarEvent> GetMeetingByComponentIdentifierAndFolder(
        string componentId,
        ulong folderId
    )
    {
        List<ICalendarEvent> result = new List<ICalendarEvent>();
        EventDataset foundEventDataset = DatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
        if (foundEventDataset != null && foundEventDataset.Any())
        {
            result.AddRange(calNetAdapterFactory.CreateAdapter(
                foundEventDataset,
                (id, calendarEvent) => new OsmCalendarEvent(
                    calendarEvent,
                    calendarAccountType == CalendarAccountType.Graph
                        || calendarAccountType == CalendarAccountType.Graph,
                    id
                )
            ));
        }

        return result;
    }

    /// <summary>
    /// Returns the raw storage entity with no adapter: the first event of the first dataset
    /// matching UID and recurrence id, or null.
    /// </summary>
    public CalendarEvent GetCalendarEvent(string eventUid, long recurrenceId)
    {
        var eventDataset = DatasetProvider.GetByRecurrenceId(eventUid, recurrenceId).FirstOrDefault();
        if (eventDataset is null)
        {
            return null;
        }

        return eventDataset.FirstOrDefault();
    }

    public ICalendarEvent GetMeeting(string eventUid, long recurrenceId)
    {
        var result = GetMeetingInternal(eventUid, recurrenceId);
        // On Graph accounts an occurrence can be stored as its own item with the instance
        // date in its UID. That item is looked up with recurrence id 0, and the requested
        // recurrence id is then written back onto the result.
        if (result is null && this.calendarAccountType is CalendarAccountType.Graph && recurrenceId != 0)
        {
            // The recurrence id is read as DateTime ticks; WithInstanceDate builds the UID of the
            // stand-alone occurrence item from it.
            eventUid = Sync.Protocols.Graph.GraphCalendarHelper.WithInstanceDate(eventUid, new DateTime(recurrenceId));
            result = GetMeetingInternal(eventUid, 0);
            if (result != null)
            {
                // Without this the caller would see recurrence id 0 from the stand-alone item
                // instead of the occurrence it asked for.
                result.RecurrenceId = recurrenceId;
            }
        }

        return result;
    }

    /// <summary>
    /// Tries two ways in order. First it looks for a stored event with this UID and recurrence id.
    /// If there is none, it loads the series by UID and lets DatasetRecurrenceService build an
    /// exception event for that recurrence, which is converted to an iCalendar object and wrapped.
    /// Returns null when both fail.
    /// </summary>
    private OsmCalendarEvent GetMeetingInternal(string eventUid, long recurrenceId)
    {
        OsmCalendarEvent retEvent = null;
        var dataset = DatasetProvider.GetByRecurrenceId(eventUid, recurrenceId).FirstOrDefault();
        if (dataset is not null && dataset.Any())
        {
            retEvent = calNetAdapterFactory.CreateAdapter(
                dataset,
                (id, calendarEvent) => new OsmCalendarEvent(
                    calendarEvent,
                    calendarAccountType == CalendarAccountType.Graph
                        || calendarAccountType == CalendarAccountType.Graph,
                    id
                )
            ).FirstOrDefault();
        }
        else
        {
            dataset = DatasetProvider.GetByComponentId(eventUid).FirstOrDefault();
            if (dataset != null && dataset.Any()
                && DatasetRecurrenceService.TryCreateException(dataset, recurrenceId, out CalendarEvent calendarException)
            )
            {
                // The exception event is turned into a calendar object whose first VEVENT is
                // wrapped, keeping the id of the exception event.
                var iCalendar = calNetAdapterFactory.CreateAdapter(calendarException);
                var meetingAdapter = iCalendar.Events
                    .FirstOrDefault();

                if (meetingAdapter != null)
                {
                    retEvent = new OsmCalendarEvent(
                        meetingAdapter,
                        calendarAccountType == CalendarAccountType.Graph
                            || calendarAccountType == CalendarAccountType.Graph,
                        calendarException.Id
                    );
                }
            }
        }

        return retEvent;
    }

    /// <summary>
    /// Copies each dataset and changes only the copies that Copy returns. All events of one copy
    /// share one component identifier, which is a new GUID per dataset unless generateNewUid is
    /// false, so root and occurrences stay grouped. The remote ids are cleared and LocalVersion is
    /// reset to 0, so the copy is stored as a new local item with no link to the server item it
    /// came from.
    /// </summary>
    public void CopyEvents(
        IEnumerable<EventDataset> eventDatasets,
        Folder destinationFolder,
        bool generateNewUid = true
    )
    {
        var newDatasets = eventDatasets.Select(d => d.Copy())
            .ToList();
        foreach (var newDataset in newDatasets)
        {
            string newComponentIdentifier = generateNewUid
                ? Guid.NewGuid()
                    .ToString()
                : newDataset.ComponentIdentifier;
            newDataset.ForEach(E =>
            {
                E.FolderId = destinationFolder.Id;
                E.ComponentIdentifier = newComponentIdentifier;
                E.RemoteId = null;
                E.RemoteVersionId = null;
                E.LocalVersion = 0L;
            });

            // Inserted through the inbox dataset service with no email and no reminder
            // calculation; the insert result is not checked.
            InboxDatasetService.Insert(newDataset,
                new InsertOptions
                {
                    SendEmailOptions = SendEmailOptions.DontSend,
                    CalculateReminders = false,
                    RaiseEvent = true
                }
            );
        }

        // One sync for the whole batch, started even when no datasets were passed in.
        RunSynchronization();
    }

    public IEnumerable<EventDataset> GetEventDatasets(ulong folderId)
    {
        return DatasetProvider.GetByFolderId(folderId);
    }

    /// <summary>
    /// Adds one to the local version of every event in the dataset and of each of its reminders and
    /// attendees; for example an event at version 3 with two attendees at 1 ends at 4 with both
    /// attendees at 2.
    /// </summary>
    protected void IncrementLocalVersion(EventDataset dataset)
    {
        dataset.ForEach(E =>
        {
            E.LocalVersion += 1;
            foreach (var access in E.Reminders)
            {
                access.LocalVersion += 1;
            }

            foreach (var access in E.Attendees)
            {
                access.LocalVersion += 1;
            }
        });
    }

    public EventDataset GetEventDataset(string componentIdentifier, ulong folderId)
    {
        return DatasetProvider.GetByComponentIdAndFolder(componentIdentifier, folderId);
    }

    public EventDataset GetEventDataset(ulong identifier)
    {
        return DatasetProvider.GetByEventId(identifier);
    }

    public IEnumerable<EventDataset> GetEventDatasets(string componentId)
    {
        return DatasetProvider.GetByComponentId(componentId);
    }

    /// <summary>
    /// Acts only when the event has no organizer or the current account is already its organizer.
    /// The organizer becomes the account, or the folder's principal when the folder belongs to
    /// another principal. If the event has attendees and none of them is the account address, the
    /// organizer is added as an accepted organizing attendee. If the account address is among the
    /// attendees and the list has exactly one entry, the list is emptied. Nothing happens when the
    /// event's folder is not found.
    /// </summary>
    private void AddOrganizerIfNecessary(
        CalendarEvent calendarEvent,
        CalendarEvent rootEvent,
        string accountEmailAddress,
        string accountDisplayName
    )
    {
        if (!IsOrganizerSet(calendarEvent) || IsCurrentAccountOrganizer(calendarEvent))
        {
            var folder = dbContext.Folders.Find(calendarEvent.FolderId);
            if (folder != null)
            {
                string organizerEmailAddress = accountEmailAddress;
                string organizerDisplayName = accountDisplayName;
                // The pattern needs IsCurrentPrincipal to be false and UserPrincipal to be neither
                // null nor empty; in every other case the account's address and name are used.
                if (folder is { IsCurrentPrincipal: false, UserPrincipal: not null and not "" })
                {
                    organizerEmailAddress = folder.UserPrincipal;
                    organizerDisplayName = folder.PrincipalRoot;
                }

                calendarEvent.SetOrganizerEmail(organizerEmailAddress, organizerDisplayName);
                if (calendarEvent.Attendees.Any())
                {
                    // The test is against the account address, but the attendee added uses the
                    // organizer address just set, which is the folder principal in the
                    // shared-folder case.
                    if (calendarEvent.Attendees.All(a => !a.EmailEquals(accountEmailAddress)))
                    {
                        calendarEvent.Attendees.Add(
                            new CalendarAttendee
                            {
                                Address = calendarEvent.OrganizerAddress,
                                DisplayName = calendarEvent.OrganizerDisplayName,
                                EventId = calendarEvent.Id,
                                ParticipationStatusEnum = ParticipationStatus.Accepted,
                                RoleEnum = Domain.CalendarAttendeeRole.OrganizingAttendee,
                                Rsvp = false,
                                TypeEnum = Domain.CalendarAttendeeType.Unknown,
                                SchedulerTypeEnum = Domain.AgentSchedulerType.Client
                            }
                        );
                    }
                    else if (calendarEvent.Attendees.Count == 1)
                    {
                        // Example: attendees are only the account itself, so Count is 1 and the
                        // event is left with no attendees at all.
                        calendarEvent.Attendees.Clear();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills the organizer on every event in the dataset, updates through the client dataset
    /// service with the given email option, and syncs only when the update reports success.
    /// </summary>
    public virtual bool UpdateEvents(EventDataset dataset, SendEmailOptions sendEmailOptions)
    {
        var folder = GetFolderById(dataset.FolderId);
        string accountEmailAddress = AccountEmailAddressService.GetCurrentAccountEmailAddress();
        string accountDisplayName = AccountEmailAddressService.GetCurrentAccountDisplayName();
        dataset.ForEach(E =>
            {
                AddOrganizerIfNecessary(E, dataset.Root, accountEmailAddress, accountDisplayName);
            }
        );
        bool result = DatasetService.Update(dataset, new UpdateOptions { SendEmailOptions = sendEmailOptions });
        if (result)
        {
            RunSynchronization();
        }

        return result;
    }

    /// <summary>
    /// The sync task is started without being awaited and handed to Forget with the logger, so this
    /// method returns before the sync finishes. Subclasses can override it to change or suppress
    /// syncing for every write path here.
    /// </summary>
    protected virtual void RunSynchronization()
    {
        CommandsExecutor.SyncClientToServerAsync().Forget(Logger);
    }

    protected Folder GetFolderById(ulong folderId)
    {
        return dbContext.Folders.Find(folderId);
    }

    /// <summary>
    /// Fills the organizer, then inserts with reminders calculated and email sent only when
    /// sendEmail is true. A false result means the insert failed; CreateOrUpdateDataset relies on
    /// that to fall back to an update.
    /// </summary>
    public virtual bool CreateEvent(EventDataset dataset, bool sendEmail)
    {
        string accountEmailAddress = AccountEmailAddressService.GetCurrentAccountEmailAddress();
        string accountDisplayName = AccountEmailAddressService.GetCurrentAccountDisplayName();
        foreach (var calendarEvent in dataset)
        {
            AddOrganizerIfNecessary(calendarEvent, dataset.Root, accountEmailAddress, accountDisplayName);
        }

        bool result = DatasetService.Insert(
            dataset,
            new InsertOptions
            {
                SendEmailOptions = sendEmail ? SendEmailOptions.SendEmail : SendEmailOptions.DontSend,
                CalculateReminders = true,
                RaiseEvent = true
            }
        );
        if (result)
        {
            RunSynchronization();
        }

        return result;
    }

    /// <summary>
    /// Passes the whole dataset to the client dataset service's Delete; syncs only when it reports
    /// success.
    /// </summary>
    public virtual bool MarkEventsAsDeleted(EventDataset dataset, bool sendEmail)
    {
        bool returnValue = DatasetService.Delete(dataset,
            new DeleteOptions
            {
                SendEmailOptions = sendEmail ? SendEmailOptions.SendEmail : SendEmailOptions.DontSend,
                RaiseEvent = true
            }
        );
        if (returnValue)
        {
            RunSynchronization();
        }

        return returnValue;
    }

    /// <summary>
    /// The event is found by id, but the status change is addressed by its component id, its folder
    /// and the given recurrence id. So it applies to that recurrence of the series, not only to the
    /// event with eventId, and always for the current account's address. Sync runs whenever the
    /// event is found, whatever the update returns.
    /// </summary>
    public virtual bool UpdateAttendeeStatusByEventId(
        ulong eventId,
        long recurrenceId,
        ParticipationStatus participationStatus,
        bool sendEmail
    )
    {
        bool returnValue = false;
        string currentAccountEmailAddress = AccountEmailAddressService.GetCurrentAccountEmailAddress();

        var dataset = DatasetProvider.GetByEventId(eventId);
        var calendarEvent = dataset?.FirstOrDefault(d => d.Id == eventId);

        if (calendarEvent != null)
        {
            returnValue = DatasetService.UpdateAttendeeStatus(
                calendarEvent.ComponentIdentifier,
                calendarEvent.FolderId,
                recurrenceId,
                currentAccountEmailAddress,
                participationStatus,
                sendEmail
            );

            RunSynchronization();
        }

        return returnValue;
    }

    /// <summary>
    /// Uses the first dataset with this UID in any folder and passes its component id and folder to
    /// the service. Sync runs whenever such a dataset exists, whatever the update returns.
    /// </summary>
    public virtual bool UpdateEventTime(
        string invitationUid,
        long recurrenceId,
        DateTime newStartDate,
        DateTime newEndDate,
        IEnumerable<IAttendee> attendees
    )
    {
        bool returnValue = false;
        var dataset = DatasetProvider.GetByComponentId(invitationUid)
            .FirstOrDefault();
        if (dataset != null && dataset.Any())
        {
            returnValue = DatasetService.UpdateEventTime(
                dataset.ComponentIdentifier,
                dataset.FolderId,
                recurrenceId,
                newStartDate,
                newEndDate,
                attendees
            );
            RunSynchronization();
        }

        return returnValue;
    }

    private bool IsCurrentAccountOrganizer(CalendarEvent calendarEvent)
    {
        string accountEmailAddress = AccountEmailAddressService.GetCurrentAccountEmailAddress();
        return calendarEvent.OrganizerEmailEquals(accountEmailAddress);
    }

    /// <summary>
    /// Only a null organizer email counts as unset; an empty string counts as set.
    /// </summary>
    private bool IsOrganizerSet(CalendarEvent calendarEvent)
    {
        return calendarEvent.GetOrganizerEmail() != null;
    }

    /// <summary>
    /// Throws NotSupportedException here; it is virtual so subclasses can give it an
    /// implementation.
    /// </summary>
    public virtual void DeleteSilently(IEnumerable<EventDataset> datasets)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Only calendars with no method, REQUEST or PUBLISH are read; any other method gives an empty
    /// list. Events are grouped by UID so a master and its overrides become one dataset, created
    /// for folderId.
    /// </summary>
    private IEnumerable<EventDataset> GetDatasetsFromCalendar(Ical.Net.Calendar iCalendar, ulong folderId)
    {
        var datasets = new List<EventDataset>();
        if (string.IsNullOrEmpty(iCalendar.Method) || iCalendar.Method == CalendarMethods.Request ||
            iCalendar.Method == CalendarMethods.Publish)
        {
            var calendarEventGroupList = iCalendar.Events
                ?.GroupBy(e => e.Uid);
            if (calendarEventGroupList != null)
            {
                foreach (var calendarEventGroup in calendarEventGroupList)
                {
                    var eventDataset = eventDatasetAdapterFactory.CreateAdapter(
                        calendarEventGroup.ToList(),
                        null,
                        null,
                        folderId
                    );

                    datasets.Add(eventDataset);
                }
            }
        }

        return datasets;
    }

    /// <summary>
    /// Parses the stream with the calendar loader and splits it into datasets for the folder;
    /// nothing is stored.
    /// </summary>
    public IEnumerable<EventDataset> GetDatasetFromStream(System.IO.Stream stream, Folder folder)
    {
        var iCalendar = calendarLoader.LoadCalendar(stream);
        return GetDatasetsFromCalendar(iCalendar, folder.Id);
    }

    /// <summary>
    /// Decides which of componentIds an import would bring in, without storing anything. The
    /// non-empty ids in existingComponentIds select which stored datasets of the destination folder
    /// are compared against; each id in componentIds becomes a one-event stub dataset. Example with
    /// stored "A" and input ["A","B"]: DoNotImportDuplicates gives ["B"], ReplaceDuplicates gives
    /// ["B","A"], AllowDuplicates gives ["A","B"] after "A" has been matched to a new GUID
    /// internally.
    /// </summary>
    public IReadOnlyList<string> GetComponentIdsForImport(
        HashSet<string> existingComponentIds,
        IEnumerable<string> componentIds,
        ulong destinationFolderId,
        ImportOptions importOptions
    )
    {
        List<string> nonEmptyComponentIds = existingComponentIds
            .Where(x => !string.IsNullOrEmpty(x))
            .ToList();
        IReadOnlyList<EventDataset> originalDatasets = DatasetProvider.GetByComponentIdsAndFolder(
            nonEmptyComponentIds,
            destinationFolderId
        );

        List<EventDataset> datasets = new List<EventDataset>();
        foreach (var componentId in componentIds)
        {
            var calendarEvent = new CalendarEvent
            {
                ComponentIdentifier = componentId,
            };
            datasets.Add(new EventDataset(new List<CalendarEvent>
                { calendarEvent }));
        }

        ComponentIdsForImportResult currentImportResults = GetComponentIdsForImportInternal(
            originalDatasets,
            datasets,
            destinationFolderId,
            importOptions
        );
        return currentImportResults.ComponentIdsToImport;
    }

    /// <summary>
    /// Rewrites FolderId and ComponentIdentifier of every event in the given datasets in place,
    /// then splits them by import option. Two input datasets with the same non-empty id would make
    /// the map's Add throw, because both keep that id; the iCalendar overload of ImportEvents keeps
    /// one dataset per id before calling this.
    /// </summary>
    private ComponentIdsForImportResult GetComponentIdsForImportInternal(
        IReadOnlyList<EventDataset> originalDatasets,
        List<EventDataset> datasets,
        ulong destinationFolderId,
        ImportOptions importOptions
    )
    {
        Dictionary<string, string> newToOldComponentIdsMap = new Dictionary<string, string>();
        foreach (EventDataset dataset in datasets)
        {
            string destinationComponentId;
            // A non-empty id is kept, except under AllowDuplicates when the destination folder already
            // holds the same id. In that case, and for an empty id, a new GUID is used, so
            // AllowDuplicates never collides with a stored event.
            if (!string.IsNullOrEmpty(dataset.ComponentIdentifier)
                && (importOptions != ImportOptions.AllowDuplicates || !originalDatasets.Any(c =>
                                                                    c.FolderId == destinationFolderId &&
                                                                    c.ComponentIdentifier
                                                                    == dataset.ComponentIdentifier
                                                                )
                )
            )
            {
                destinationComponentId = dataset.ComponentIdentifier;
            }
            else
            {
                destinationComponentId = Guid.NewGuid()
                    .ToString();
            }

            // Maps each id written into the events back to the caller's id, which may be empty
            // when a GUID replaced an empty id.
            newToOldComponentIdsMap.Add(destinationComponentId, dataset.ComponentIdentifier);
            foreach (CalendarEvent calendarEvent in dataset)
            {
                calendarEvent.FolderId = destinationFolderId;
                calendarEvent.ComponentIdentifier = destinationComponentId;
            }
        }

        var importedDatasets = new List<EventDataset>();
        var existingDatasets = new List<EventDataset>();
        // These branches run after the ids were rewritten. Under AllowDuplicates every dataset is
        // imported as new, because any id that clashed has already been replaced.
        if (importOptions == ImportOptions.AllowDuplicates)
        {
            importedDatasets = datasets.ToList();
        }
        else if (importOptions == ImportOptions.DoNotImportDuplicates)
        {
            // Keeps only datasets with no stored match in the folder; ExistingDatasets stays
            // empty, so matches are skipped.
            importedDatasets = datasets.Where(c => !originalDatasets.Any(copy =>
                    copy.ComponentIdentifier == c.ComponentIdentifier && copy.FolderId == c.FolderId)
                )
                .ToList();
        }
        else if (importOptions == ImportOptions.ReplaceDuplicates)
        {
            // Datasets with a stored match are updated later; the rest are inserted as new.
            existingDatasets = datasets.Where(c => originalDatasets.Any(copy =>
                    copy.ComponentIdentifier == c.ComponentIdentifier && copy.FolderId == c.FolderId)
                )
                .ToList();
            importedDatasets = datasets.Where(c => !existingDatasets.Contains(c))
                .ToList();
        }

        // An option matching none of the three branches leaves both lists empty, so nothing is
        // imported. ComponentIdsToImport lists new datasets first, then replaced ones, translated
        // back to the caller's ids.
        return new ComponentIdsForImportResult
        {
            OriginalDatasets = originalDatasets,
            NewDatasets = importedDatasets,
            ExistingDatasets = existingDatasets,
            ComponentIdsToImport = importedDatasets.Union(existingDatasets)
                .Select(d => newToOldComponentIdsMap[d.ComponentIdentifier])
                .ToList()
        };
    }

    /// <summary>
    /// Holds the stored datasets that were compared against and the two lists that the import
    /// methods act on; each list defaults to empty.
    /// </summary>
    private record ComponentIdsForImportResult
    {
        public IReadOnlyList<EventDataset> OriginalDatasets { get; init; } = new List<EventDataset>();
        public IReadOnlyList<EventDataset> NewDatasets { get; init; } = new List<EventDataset>();
        public IReadOnlyList<EventDataset> ExistingDatasets { get; init; } = new List<EventDataset>();
        public IReadOnlyList<string> ComponentIdsToImport { get; init; } = new List<string>();
    }

    /// <summary>
    /// Keeps the first dataset for each component identifier, so the internal id map never receives
    /// the same id twice.
    /// </summary>
    public void ImportEvents(
        Ical.Net.Calendar iCalendar,
        ulong destinationFolderId,
        ImportOptions importOptions,
        IProgressReportObserver progressReportObserver,
        bool runSynchronization = false
    )
    {
        var datasets = GetDatasetsFromCalendar(iCalendar, destinationFolderId)
            .GroupBy(x => x.ComponentIdentifier).Select(g => g.First())
            .ToList();
        ImportEvents(datasets, destinationFolderId, importOptions, progressReportObserver, runSynchronization);
    }

    /// <summary>
    /// Loads the stored datasets in the destination folder for the incoming non-empty ids, lets
    /// GetComponentIdsForImportInternal rewrite ids and split the datasets, then inserts the new
    /// ones and force-updates the replaced ones. Progress rises by one for each inserted dataset
    /// and each updated one; a replaced dataset with no stored match found does not advance it.
    /// </summary>
    public void ImportEvents(
        List<EventDataset> datasets,
        ulong destinationFolderId,
        ImportOptions importOptions,
        IProgressReportObserver progressReportObserver,
        bool runSynchronization = false
    )
    {
        List<string> nonEmptyComponentIds = datasets.Where(x => !string.IsNullOrEmpty(x.ComponentIdentifier))
            .Select(x => x.ComponentIdentifier)
            .ToList();
        IReadOnlyList<EventDataset> originalDatasets = DatasetProvider.GetByComponentIdsAndFolder(
            nonEmptyComponentIds,
            destinationFolderId
        );

        ComponentIdsForImportResult currentImportResults = GetComponentIdsForImportInternal(
            originalDatasets,
            datasets,
            destinationFolderId,
            importOptions
        );

        IReadOnlyList<EventDataset> newDatasets = currentImportResults.NewDatasets;
        IReadOnlyList<EventDataset> existingDatasets = currentImportResults.ExistingDatasets;

        string accountEmailAddress = AccountEmailAddressService.GetCurrentAccountEmailAddress();
        string accountDisplayName = AccountEmailAddressService.GetCurrentAccountDisplayName();

        if (newDatasets.Any())
        {
            foreach (EventDataset dataset in newDatasets)
            {
                foreach (var calendarEvent in dataset)
                {
                    // An event that carries an organizer but has no attendees gets the current
                    // account as organizer; events without an organizer, or with attendees, keep
                    // theirs.
                    if (!string.IsNullOrEmpty(calendarEvent.GetOrganizerEmail())
                        && !calendarEvent.Attendees.Any()
                    )
                    {
                        calendarEvent.SetOrganizerEmail(accountEmailAddress, accountDisplayName);
                    }
                }

                // Inserted without email; the insert result is not checked, and progress rises
                // either way.
                DatasetService.Insert(dataset,
                    new InsertOptions
                    {
                        CalculateReminders = true,
                        RaiseEvent = true,
                        SendEmailOptions = SendEmailOptions.DontSend
                    }
                );
                progressReportObserver.IncreaseProgress(1);
            }
        }

        if (existingDatasets.Any())
        {
            foreach (var existingDataset in existingDatasets)
            {
                var originalEvent = currentImportResults.OriginalDatasets.FirstOrDefault(c =>
                    c.ComponentIdentifier == existingDataset.ComponentIdentifier &&
                    c.FolderId == existingDataset.FolderId);
                if (originalEvent != null)
                {
                    // Takes the newest ComponentLastModified among the stored events, or the
                    // current UTC ticks if the stored dataset has none. Example: a stored maximum
                    // of T gives the imported events T + 10,000,000 ticks, which is one second.
                    var lastModified = originalEvent
                        .Select(x => x.ComponentLastModified)
                        .DefaultIfEmpty(DateTime.UtcNow.Ticks)
                        .Max();
                    // it seems the update operation is truncating the ticks, so need to add some ticks to avoid triggering validation error
                    lastModified += TimeSpan.TicksPerSecond;
                    foreach (var calendarEvent in existingDataset)
                    {
                        calendarEvent.ComponentLastModified = lastModified;
                        if (!string.IsNullOrEmpty(calendarEvent.GetOrganizerEmail())
                            && !calendarEvent.Attendees.Any()
                        )
                        {
                            calendarEvent.SetOrganizerEmail(accountEmailAddress, accountDisplayName);
                        }

                        // The dataset-level remote id of the stored dataset is copied onto every
                        // imported event, so the update targets the item already on the server.
                        calendarEvent.RemoteId = originalEvent.RemoteId;
                    }

                    InboxDatasetService.ForceUpdate(existingDataset, new UpdateOptions { SendEmailOptions = SendEmailOptions.DontSend });
                    progressReportObserver.IncreaseProgress(1);
                }
            }
        }

        // Defaults to false, so an import does not sync unless asked.
        if (runSynchronization)
        {
            RunSynchronization();
        }
    }


    /// <summary>
    /// Parses the stream and creates or updates each dataset in turn; every parsed dataset is
    /// returned whether or not its create or update succeeded.
    /// </summary>
    public IEnumerable<EventDataset> SaveStreamAsCalendar(System.IO.Stream stream, Folder folder)
    {
        var eventDatasets = new List<EventDataset>();
        var datasets = GetDatasetFromStream(stream, folder);
        foreach (var dataset in datasets)
        {
            CreateOrUpdateDataset(dataset);
            eventDatasets.Add(dataset);
        }

        return eventDatasets;
    }

    /// <summary>
    /// Only an OsmCalendarEvent is stored; any other ICalendarEvent gives null and nothing is
    /// written.
    /// </summary>
    public EventDataset CreateMeeting(ICalendarEvent calendarEvent, ulong folderId)
    {
        EventDataset eventDataset = null;
        if (calendarEvent is OsmCalendarEvent osmCalendarEvent)
        {
            eventDataset = eventDatasetAdapterFactory.CreateAdapter(
                new List<Ical.Net.CalendarComponents.CalendarEvent>
                {
                    osmCalendarEvent
                },
                null,
                null,
                folderId
            );
            CreateOrUpdateDataset(eventDataset);
        }

        return eventDataset;
    }

    private void CreateOrUpdateDataset(EventDataset dataset)
    {
        // When the insert fails, the dataset is taken as already stored and updated instead. A
        // null result from the lookup leaves the remote ids as they are.
        if (!CreateEvent(dataset, false))
        {
            var originalDataset = DatasetProvider.GetByComponentIdAndFolder(
                dataset.ComponentIdentifier,
                dataset.FolderId
            );
            // Remote ids are copied only when occurrences share the root's remote id; then every
            // event takes the dataset-level remote id of the stored one. This update path does not
            // start a sync, whereas CreateEvent syncs on success.
            if (calendarAccountSettings.RecurrenceChildrenHasSameRemoteIdAsRoot && originalDataset != null)
            {
                foreach (var calendarEvent in dataset)
                {
                    calendarEvent.RemoteId = originalDataset.RemoteId;
                }
            }

            InboxDatasetService.Update(dataset, new UpdateOptions { SendEmailOptions = SendEmailOptions.DontSend });
        }
    }

    /// <summary>
    /// Reads the component ids straight from the database context, without DatasetProvider.
    /// </summary>
    public HashSet<string> GetComponentIds(ulong folderId)
    {
        return this.dbContext.Events.GetComponentIdsByFolderId(folderId);
    }

    /// <summary>
    /// Looks up a single stored event by its id in the database context; unlike the GetMeeting
    /// overloads, the result is not wrapped in an adapter.
    /// </summary>
    public CalendarEvent GetCalendarEvent(ulong id)
    {
        return this.dbContext.Events.Find(id);
    }
}
