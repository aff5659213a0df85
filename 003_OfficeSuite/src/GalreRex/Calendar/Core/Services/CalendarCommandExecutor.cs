/*
 * Turns calendar sync requests into commands run through the calendar spooler, each at a given
 * execution priority. Almost every method catches OperationCanceledException, so a cancelled
 * command simply ends the returned task. A full server-to-client sync first syncs the folder tree.
 * It then runs one folder sync for each calendar folder found in the database, concurrently.
 * Free/busy queries run at Immediate priority and return their result to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Calendar.Storage.Persistance;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Calendar.Core.Services;

public class CalendarCommandExecutor : ICalendarCommandsExecutor
{
    private readonly ICalendarSpooler spooler;
    private readonly ICalendarAccountDbContext dbContext;
    private readonly ILogger logger;

    public CalendarCommandExecutor(ICalendarSpooler spooler, ICalendarAccountDbContext dbContext, ILogger logger)
    {
        this.spooler = spooler;
        this.dbContext = dbContext;
        this.logger = logger;
    }

    /// <summary>
    /// Queues the account-wide client-to-server sync command at Background priority.
    /// </summary>
    public async Task ExecuteFolderCommandsAsync(ulong folderId, CancellationToken cancellationToken = default)
    {
        try
        {
            await spooler.ExecuteCommandAsync(new SyncClientToServerCommand(), ExecutionPriority.Background, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Do not treat a cancelled operation as an exception.
        }
    }

    public async Task ExecuteMigrateLocalFoldersToServerAsync(CancellationToken cancellationToken = default)
    {
        // This method has no cancellation catch, so an OperationCanceledException from the spooler
        // reaches the caller, unlike the other methods here.
        await spooler.ExecuteCommandAsync(new MigrateLocalAccountCommand(), ExecutionPriority.Background, cancellationToken);
    }

    public async Task ExecuteOpenFolderAsync(ulong folderId, CancellationToken cancellationToken)
    {
        try
        {
            // Opening a folder starts a server-to-client sync of that folder at Background
            // priority.
            await spooler.ExecuteCommandAsync(new SyncFolderServerToClientCommand(folderId), ExecutionPriority.Background, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Do not treat a cancelled operation as an exception.
        }
    }

    public async Task ExecuteSyncFolderClientToServerAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken = default)
    {
        try
        {
            await spooler.ExecuteCommandAsync(new SyncClientToServerCommand(), executionPriority, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Do not treat a cancelled operation as an exception.
        }
    }

    public async Task ExecuteSyncFolderServerToClientAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken = default)
    {
        try
        {
            await spooler.ExecuteCommandAsync(new SyncFolderServerToClientCommand(folderId), executionPriority, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Do not treat a cancelled operation as an exception.
        }
    }

    public async Task SyncClientToServerAsync(CancellationToken cancellationToken = default, bool backgroundPriority = false)
    {
        try
        {
            // Without the background flag the job runs in the foreground.
            ExecutionPriority executionPriority = backgroundPriority
                ? ExecutionPriority.Background
                : ExecutionPriority.Foreground;

            await spooler.ExecuteCommandAsync(new SyncClientToServerCommand(), executionPriority, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Do not treat a cancelled operation as an exception.
        }
    }

    public async Task SyncClientToServerAsync(ulong folderId, CancellationToken cancellationToken = default)
    {
        try
        {
            // This overload always runs at Foreground priority, whatever the folder.
            await spooler.ExecuteCommandAsync(new SyncClientToServerCommand(), ExecutionPriority.Foreground, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Do not treat a cancelled operation as an exception.
        }
    }

    public async Task SyncClientToServerAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default)
    {
        try
        {
            await spooler.ExecuteCommandAsync(new SyncClientToServerCommand(), executionPriority, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Do not treat a cancelled operation as an exception.
        }
    }

    public async Task SyncServerToClientAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default)
    {
        try
        {
            List<Task> folderSyncTasks = [];
            // The tree sync is awaited before the folder query runs. It swallows its own
            // cancellation, so the folder loop still starts afterwards.
            await SyncFolderTreeAsync(executionPriority, false, cancellationToken);
            // Only calendar folders marked for a sync from the server are synced; each runs at
            // Background priority whatever priority the caller passed.
            foreach (var folderId in dbContext.Folders.FindIdsByResourceTypesAndSyncStatus(ResourceTypes.Calendar, SyncStatus.SyncServerToClient))
            {
                // The tasks start without being awaited one by one, so the folder syncs run
                // concurrently. Each one already swallows its own cancellation.
                folderSyncTasks.Add(ExecuteSyncFolderServerToClientAsync(folderId, ExecutionPriority.Background, cancellationToken));
            }

            // WhenAll waits for every folder sync. It rethrows an exception from any that failed
            // for a reason other than cancellation.
            await Task.WhenAll(folderSyncTasks);
        }
        catch (OperationCanceledException)
        {
            // Do not treat a cancelled operation as an exception.
        }
    }

    public async Task SyncFolderTreeAsync(ExecutionPriority executionPriority, bool allowReprioritization, CancellationToken cancellationToken = default)
    {
        try
        {
            // The allowReprioritization argument is not passed on to the command.
            await spooler.ExecuteCommandAsync(new SyncFolderTreeCommand(), executionPriority, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Do not treat a cancelled operation as an exception.
        }
    }

    public async Task<IEnumerable<FreeBusy>> FetchFreeBusy(string organizer, string[] attendees, System.DateTime startUtc, System.DateTime endUtc, CancellationToken token)
    {
        try
        {
            // The two-type-parameter overload returns the command's result, which here is the
            // free/busy data.
            var freeBusy = await spooler.ExecuteCommandAsync<QueryFreeBusyCommand, IEnumerable<FreeBusy>>(new QueryFreeBusyCommand(startUtc, endUtc, organizer, attendees), ExecutionPriority.Immediate, token);
            // A null result is reported as a dropped connection, raised as
            // ConnectionDisconnectedException.
            if (freeBusy is null)
            {
                throw new ConnectionDisconnectedException(null, token);
            }

            return freeBusy;
        }
        catch (OperationCanceledException)
        {
            // On cancellation the caller gets an empty collection rather than an exception.
            return [];
        }
    }
}
