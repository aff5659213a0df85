namespace OfficeSuite.Calendar.Core.Sync.Services;

using Calendar.Core.Interfaces;
using Calendar.Core.Sync.Services.Events;
using Calendar.Core.Sync.Services.Folders;
using Calendar.Storage.Entities;
using Calendar.Storage.Persistance;
using Organizer.Common.Enums;
using Organizer.Core;
using Framework;

/// <summary>
/// Pushes local changes in two passes: calendars first, then events, so events of a calendar still
/// flagged NEW can be left to that calendar's creation.
/// </summary>
internal class ClientToServerSynchronizer : IClientToServerSynchronizer {
    private readonly ICalendarAccountDbContext dbContext;
    protected readonly ILogger logger;
    private readonly IDatasetSynchronizer datasetSynchronizer;
    private readonly IFolderSynchronizer folderSynchronizer;
    private readonly ICalendarAccountSettings calendarAccountSettings;

    public ClientToServerSynchronizer(
        ICalendarAccountDbContext dbContext,
        ILogger logger,
        IDatasetSynchronizer datasetSynchronizer,
        IFolderSynchronizer folderSynchronizer,
        ICalendarAccountSettings calendarAccountSettings) {
        this.dbContext = dbContext;
        this.logger = logger;
        this.datasetSynchronizer = datasetSynchronizer;
        this.folderSynchronizer = folderSynchronizer;
        this.calendarAccountSettings = calendarAccountSettings;
    }

    /// <summary>
    /// shutdownToken is passed through to the event pass but not to the calendar pass.
    /// </summary>
    public async Task Synchronize(CancellationToken cancellationToken, CancellationToken shutdownToken) {
        // Calendar sync must finish before events are read, since the event pass checks which
        // calendars are still NEW.
        await SyncCalendars(cancellationToken, shutdownToken);

        await SyncEvents(cancellationToken, shutdownToken);
    }

    private async Task SyncCalendars(CancellationToken cancellationToken, CancellationToken shutdownToken) {
        var folders = dbContext.Folders.FindByFolderFlags(FolderFlags.New | FolderFlags.Deleted | FolderFlags.Modified);
        foreach (Folder folder in folders) {
            var folderFlags = folder.FolderFlags;
            // Each folder is handled on its own; an exception here stops the loop and the event
            // pass never runs.
            await folderSynchronizer.Synchronize(folder.Id, folderFlags, cancellationToken);
        }
    }

    private async Task SyncEvents(CancellationToken cancellationToken, CancellationToken shutdownToken) {
        // Stays empty when no events changed, so the filter below removes nothing.
        IReadOnlyList<ulong> newFolderIds = new List<ulong>();

        var eventAttendeesIds = dbContext.Attendees.FindEventIdsBySyncFlag(SyncFlag.New | SyncFlag.Updated | SyncFlag.Removed);
        var eventRemindersIds = dbContext.Reminders.FindEventIdsBySyncFlag(SyncFlag.New | SyncFlag.Updated | SyncFlag.Removed);
        // An event is picked up either by its own flag or because one of its attendees or
        // reminders changed.
        var events = dbContext.Events.FindEventsBySyncFlagOrEventIds(SyncFlag.New | SyncFlag.Updated | SyncFlag.Removed, eventAttendeesIds.Union(eventRemindersIds));
        if (events.Count > 0) {
            var notSyncedEventFolderIds = events.Select(e => e.FolderId).Distinct().ToList();
            newFolderIds = dbContext.Folders.FindByFolderFlags(FolderFlags.New).Where(f => notSyncedEventFolderIds.Contains(f.Id)).Select(f => f.Id).ToList();
        }

        // if folder is NEW all events from this folder will be created with CreateEventLogic, no need to sync that event
        // later we synchronize them
        events = events.Where(e => !newFolderIds.Contains(e.FolderId)).ToList();

        // Events are grouped by calendar, then by ComponentIdentifier, so one series is sent once
        // per calendar.
        var groupedEvents = events.GroupBy(x => x.FolderId);
        foreach (var eventFolderGroup in groupedEvents) {
            var eventsWithComponentIds = dbContext.Events.FindEventSyncMetadataByComponentIdsAndFolderId(eventFolderGroup.Select(x => x.ComponentIdentifier), eventFolderGroup.Key)
                .Where(x => x.ComponentIdentifier != null); // Alarms in events of type todo/journal/event don't have uid (aka ComponentIdentifier) that's because a todo/journal/event created alarms don't have uid (aka ComponentIdentifier)
            var eventGroups = eventsWithComponentIds.GroupBy(x => x.ComponentIdentifier);
            foreach (var eventGroup in eventGroups) {
                SyncFlag syncFlag = 0;
                // RecurrenceId 0 marks the series parent; when present it alone is synced with its
                // cleaned flag and stands for the whole group.
                var parentEvent = eventGroup.FirstOrDefault(x => x.RecurrenceId == 0);
                if (parentEvent != null) {
                    // sync the head event and change sync flag, so that alarms won't be synced
                    var remoteId = parentEvent.RemoteId;
                    syncFlag = parentEvent.GetCleanSyncFlag();
                    await datasetSynchronizer.Synchronize(remoteId, eventGroup.Key, eventFolderGroup.Key, syncFlag, cancellationToken, shutdownToken);
                }
                else {
                    // Without a parent, this setting decides between sending every changed
                    // occurrence and sending just one.
                    if (calendarAccountSettings.SyncRootlessEventsSeparately) {
                        foreach (var @event in eventGroup) {
                            // Checks run NEW, then UPDATED, then REMOVED, so an occurrence
                            // carrying several flags is sent once with the first match;
                            // occurrences with none of them are not sent.
                            if (@event.SyncFlag.HasFlag(SyncFlag.New)) {
                                await datasetSynchronizer.Synchronize(@event.RemoteId, eventGroup.Key, eventFolderGroup.Key, SyncFlag.New, cancellationToken, shutdownToken);
                            }
                            else if (@event.SyncFlag.HasFlag(SyncFlag.Updated)) {
                                await datasetSynchronizer.Synchronize(@event.RemoteId, eventGroup.Key, eventFolderGroup.Key, SyncFlag.Updated, cancellationToken, shutdownToken);
                            }
                            else if (@event.SyncFlag.HasFlag(SyncFlag.Removed)) {
                                await datasetSynchronizer.Synchronize(@event.RemoteId, eventGroup.Key, eventFolderGroup.Key, SyncFlag.Removed, cancellationToken, shutdownToken);
                            }
                        }
                    }
                    else {
                        // sync one of them
                        // the event remote id is the same for ex: when we make an exception to a single instance, we make a clone of the parent event
                        var eventToBeSynced = eventGroup.FirstOrDefault(x => x.SyncFlag.HasFlag(SyncFlag.New))!
                            ?? eventGroup.FirstOrDefault(x => x.SyncFlag.HasFlag(SyncFlag.Updated))!
                            ?? eventGroup.FirstOrDefault(x => x.SyncFlag.HasFlag(SyncFlag.Removed))!;

                        // Null when no occurrence in the group carries NEW, UPDATED or REMOVED;
                        // the group is then skipped.
                        if (eventToBeSynced != null) {
                            syncFlag = eventToBeSynced.GetCleanSyncFlag();
                            await datasetSynchronizer.Synchronize(eventToBeSynced.RemoteId, eventGroup.Key, eventFolderGroup.Key, syncFlag, cancellationToken, shutdownToken);
                        }
                    }
                }

            }
        }
    }
}
