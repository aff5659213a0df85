using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Kiota.Abstractions;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Core.Sync.Protocols.Graph;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ServerToClient;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Enums;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;
using Folder = OfficeSuite.Calendar.Storage.Entities.Folder;
using FolderColumn = OfficeSuite.Calendar.Storage.Entities.FolderColumn;
using ResourceTypes = GalreRex.Dav.Domain.Enums.ResourceTypes;
using UserPrivileges = GalreRex.Dav.Domain.Enums.UserPrivileges;

namespace OfficeSuite.Organizer.Graph.Calendar;

/// <summary>
/// A Microsoft 365 account's calendars, both ways: the server's calendars kept as the account's folders under its root (the
/// default one as its default calendar, one gone from the server removed); a calendar made, renamed or deleted in the
/// Organizer made, renamed or deleted on the server.
/// </summary>
internal class GraphCalendarFolderSynchronizer(GraphServiceClient client, ICalendarAccountDbContext store, ICalendarFolderStructure folderStructure)
    : IFolderTreeSynchronizer, INewFolderSynchronizer, IUpdatedFolderSynchronizer, IRemovedFolderSynchronizer
{
    public async Task Synchronize(CancellationToken cancellationToken)
    {
        folderStructure.EnsureLocalFolders();
        Folder root = store.Folders.FindRoot();
        List<Microsoft.Graph.Models.Calendar> calendars = (await client.Me.Calendars.GetAsync(cancellationToken: cancellationToken)).Value;
        foreach (Microsoft.Graph.Models.Calendar calendar in calendars)
        {
            Folder folder = store.Folders.Find(FolderColumn.RemoteId, calendar.Id).FirstOrDefault() ?? new Folder
            {
                ParentFolderId = root.Id,
                IsChecked = true,
                Components = CalendarComponents.VEvent,
                ResourceTypes = ResourceTypes.Calendar,
                IsCurrentPrincipal = true,
            };
            folder.Local = false;
            folder.Name = calendar.Name;
            folder.RemoteId = calendar.Id;
            folder.RemoteVersionId = calendar.ChangeKey;
            folder.DefaultCalendar = calendar.IsDefaultCalendar == true;
            folder.UserPrivileges = calendar.CanEdit == false ? UserPrivileges.Read : UserPrivileges.All;
            if (folder.IsNew)
                store.Folders.Insert(new[] { folder });
            else
                store.Folders.Update(new[] { folder });
        }

        var remoteIds = new HashSet<string>(calendars.Select(c => c.Id));
        var gone = store.Folders.AsEnumerable().Where(f => !f.Local && !string.IsNullOrEmpty(f.RemoteId) && !remoteIds.Contains(f.RemoteId)).ToList();
        if (gone.Count > 0)
            store.Folders.Delete(gone);
    }

    async Task INewFolderSynchronizer.Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        Folder folder = store.Folders.Find(folderId);
        var made = await client.Me.Calendars.PostAsync(new Microsoft.Graph.Models.Calendar { Name = folder.Name }, cancellationToken: cancellationToken);
        folder.RemoteId = made.Id;
        folder.RemoteVersionId = made.ChangeKey;
        folder.Local = false;
        folder.ClearFolderFlags(FolderFlags.New);
        store.Folders.Update(new[] { folder });
    }

    async Task IUpdatedFolderSynchronizer.Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        Folder folder = store.Folders.Find(folderId);
        var changed = await client.Me.Calendars[folder.RemoteId].PatchAsync(new Microsoft.Graph.Models.Calendar { Name = folder.Name }, cancellationToken: cancellationToken);
        folder.RemoteVersionId = changed.ChangeKey;
        folder.ClearFolderFlags(FolderFlags.Modified);
        store.Folders.Update(new[] { folder });
    }

    async Task IRemovedFolderSynchronizer.Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        Folder folder = store.Folders.Find(folderId);
        if (!string.IsNullOrEmpty(folder.RemoteId))
            await client.Me.Calendars[folder.RemoteId].DeleteAsync(cancellationToken: cancellationToken);
        store.Folders.DeleteFolderAndAllSubfoldersResursive(folder);
    }
}

/// <summary>
/// A Microsoft 365 account's events, both ways, for the calendar core's synchronizers: a calendar's events from the server (a
/// new one stored, a changed one taken where the user has not changed it since, one gone from the server removed), an event
/// read again, and an event made, changed or deleted in the Organizer sent to the server. An event's component id is its
/// iCalendar UID as Graph gives it; an event that the Organizer made carries its own UID to the server in its GlobalObjectId
/// (003's GraphCalendarHelper), which Graph gives back wrapped in the event's iCalUId. Single events: a series' recurrence
/// is not read or written.
/// </summary>
internal class GraphEventSynchronizer(ILogger logger, GraphServiceClient client, ICalendarAccountDbContext store, IDatasetProvider datasetProvider, IServerDatasetService serverDatasetService)
    : IFolderServerToClientSynchronizer, IDatasetToServerProtocolSynchronizer, IDatasetFromServerProtocolSynchronizer, IDatasetDownloader
{
    private const string GlobalObjectIdProperty = "Binary {6ED8DA90-450B-101B-98DA-00AA003F1305} Id 0x0003";

    public async Task Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        Folder folder = store.Folders.Find(folderId);
        if (folder is null || string.IsNullOrEmpty(folder.RemoteId))
            return;

        var remoteEvents = new List<Event>();
        var page = await client.Me.Calendars[folder.RemoteId].Events.GetAsync(cancellationToken: cancellationToken);
        while (page is not null)
        {
            remoteEvents.AddRange(page.Value);
            page = page.OdataNextLink is null ? null : await client.Me.Calendars[folder.RemoteId].Events.WithUrl(page.OdataNextLink).GetAsync(cancellationToken: cancellationToken);
        }

        Dictionary<string, EventDataset> local = datasetProvider.GetByFolderId(folderId).Where(d => !string.IsNullOrEmpty(d.RemoteId))
            .GroupBy(d => d.RemoteId).ToDictionary(g => g.Key, g => g.First());
        foreach (Event remote in remoteEvents)
        {
            EventDataset server = ToDataset(remote, folderId);
            if (local.TryGetValue(remote.Id, out EventDataset known))
            {
                if (known.VersionIdentifier != remote.ChangeKey && !serverDatasetService.UpdateIfUnchanged(known, server, new UpdateOptions { SendEmailOptions = SendEmailOptions.DontSend }))
                    logger.LogInfo($"{nameof(GraphEventSynchronizer)}: event {remote.Id} changed on the server is kept as the user changed it");
            }
            else if (datasetProvider.GetByComponentIdAndFolder(server.ComponentIdentifier, folderId)?.Any() != true
                && !serverDatasetService.Insert(server, new InsertOptions { CalculateReminders = true, RaiseEvent = true }))
            {
                logger.LogWarn($"{nameof(GraphEventSynchronizer)}: event {remote.Id} of the server could not be stored");
            }
        }
        logger.LogInfo($"{nameof(GraphEventSynchronizer)}: calendar {folderId} synchronized, {remoteEvents.Count} events on the server");

        var remoteIds = new HashSet<string>(remoteEvents.Select(e => e.Id));
        foreach (EventDataset gone in local.Values.Where(d => !remoteIds.Contains(d.RemoteId)))
            serverDatasetService.Delete(gone, new DeleteOptions { RaiseEvent = true, SendEmailOptions = SendEmailOptions.DontSend });
    }

    public async Task<SyncDatasetToServerResult> Synchronize(Folder folder, EventDataset dataset, SyncToServerOperationType operationType, CancellationToken cancellationToken)
    {
        CalendarEvent root = dataset.Root ?? dataset.First();
        var result = new SyncDatasetToServerResult { OperationResult = SyncOperationState.Failure };
        try
        {
            Event answer = null;
            if (operationType == SyncToServerOperationType.Create)
                answer = await client.Me.Calendars[folder.RemoteId].Events.PostAsync(ToGraph(root, create: true), cancellationToken: cancellationToken);
            else if (operationType == SyncToServerOperationType.Update)
                answer = await client.Me.Events[root.RemoteId].PatchAsync(ToGraph(root, create: false), cancellationToken: cancellationToken);
            else
                await client.Me.Events[root.RemoteId].DeleteAsync(cancellationToken: cancellationToken);
            result.OperationResult = SyncOperationState.Success;
            foreach (CalendarEvent calendarEvent in dataset)
                result.EventMetadatas[calendarEvent.RecurrenceId] = new CalendarEventResourceMetadata { ResourceAddress = answer?.Id ?? root.RemoteId, ResourceVersion = answer?.ChangeKey };
        }
        catch (ApiException e) when (e.ResponseStatusCode == 404 && operationType == SyncToServerOperationType.Delete)
        {
            result.OperationResult = SyncOperationState.Success;
        }
        catch (ApiException e)
        {
            logger.LogWarn($"{nameof(GraphEventSynchronizer)}: the server refused {operationType} of event {root.ComponentIdentifier} ({e.ResponseStatusCode})");
        }

        return result;
    }

    async Task<OfficeSuite.Organizer.Core.Sync.Data.SyncOperationResult<EventDataset>> IDatasetFromServerProtocolSynchronizer.Synchronize(EventDataset dataset, CancellationToken cancellationToken)
    {
        try
        {
            return new OfficeSuite.Organizer.Core.Sync.Data.SyncOperationResult<EventDataset> { State = SyncOperationState.Success, Data = await UnsafeDownload(dataset, cancellationToken) };
        }
        catch (ApiException e) when (e.ResponseStatusCode == 404)
        {
            return new OfficeSuite.Organizer.Core.Sync.Data.SyncOperationResult<EventDataset> { State = SyncOperationState.Failure };
        }
    }

    public async Task<EventDataset> Download(EventDataset dataset, CancellationToken cancellationToken)
    {
        try
        {
            return await UnsafeDownload(dataset, cancellationToken);
        }
        catch (ApiException e) when (e.ResponseStatusCode == 404)
        {
            return null;
        }
    }

    public async Task<EventDataset> UnsafeDownload(EventDataset dataset, CancellationToken cancellationToken)
        => ToDataset(await client.Me.Events[dataset.RemoteId].GetAsync(cancellationToken: cancellationToken), dataset.FolderId);

    private static EventDataset ToDataset(Event remote, ulong folderId)
    {
        var calendarEvent = new CalendarEvent
        {
            FolderId = folderId,
            RemoteId = remote.Id,
            RemoteVersionId = remote.ChangeKey,
            ComponentIdentifier = GraphCalendarHelper.UnwrapICalUId(remote.ICalUId),
            Summary = remote.Subject,
            Description = remote.Body?.Content,
            Location = remote.Location?.DisplayName,
            RecurrenceType = EventRecurrenceType.Single,
            Transparency = remote.ShowAs == FreeBusyStatus.Free ? EventTransparency.Transparent : EventTransparency.Opaque,
            OrganizerAddress = remote.Organizer?.EmailAddress?.Address is string organizer ? "mailto:" + organizer : null,
            OrganizerDisplayName = remote.Organizer?.EmailAddress?.Name,
            CreationDate = remote.CreatedDateTime?.UtcDateTime.Ticks ?? 0,
            ComponentLastModified = remote.LastModifiedDateTime?.UtcDateTime.Ticks ?? 0,
        };
        if (remote.IsAllDay == true)
        {
            // An all-day event's days stand without a zone.
            calendarEvent.StartDate = ToUtc(remote.Start).Date.Ticks;
            calendarEvent.EndDate = ToUtc(remote.End).Date.Ticks;
        }
        else
        {
            calendarEvent.StartDate = ToUtc(remote.Start).Ticks;
            calendarEvent.EndDate = ToUtc(remote.End).Ticks;
            calendarEvent.StartDateTimeZoneId = "UTC";
            calendarEvent.EndDateTimeZoneId = "UTC";
        }

        return new EventDataset(new[] { calendarEvent });
    }

    private static DateTime ToUtc(DateTimeTimeZone time)
    {
        DateTime value = DateTime.Parse(time.DateTime, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        if (string.IsNullOrEmpty(time.TimeZone) || time.TimeZone == "UTC")
            return value;
        return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(value, DateTimeKind.Unspecified), TimeZoneInfo.FindSystemTimeZoneById(time.TimeZone));
    }

    private static Event ToGraph(CalendarEvent calendarEvent, bool create)
    {
        string format = calendarEvent.IsAllDay ? "yyyy-MM-dd'T'00:00:00" : "yyyy-MM-dd'T'HH:mm:ss";
        var remote = new Event
        {
            Subject = calendarEvent.Summary,
            Body = new ItemBody { ContentType = BodyType.Text, Content = calendarEvent.Description ?? string.Empty },
            Location = new Location { DisplayName = calendarEvent.Location ?? string.Empty },
            IsAllDay = calendarEvent.IsAllDay,
            ShowAs = calendarEvent.Transparency == EventTransparency.Transparent ? FreeBusyStatus.Free : FreeBusyStatus.Busy,
            Start = new DateTimeTimeZone { DateTime = calendarEvent.StartDateTime.ToString(format, CultureInfo.InvariantCulture), TimeZone = "UTC" },
            End = new DateTimeTimeZone { DateTime = calendarEvent.EndDateTime.ToString(format, CultureInfo.InvariantCulture), TimeZone = "UTC" },
        };
        if (create)
            remote.SingleValueExtendedProperties = new List<SingleValueLegacyExtendedProperty>
            {
                new SingleValueLegacyExtendedProperty { Id = GlobalObjectIdProperty, Value = Convert.ToBase64String(GraphCalendarHelper.ToGlobalObjectId(calendarEvent.ComponentIdentifier)) },
            };
        return remote;
    }
}
