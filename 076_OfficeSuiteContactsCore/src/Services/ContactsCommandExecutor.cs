using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Contacts.Storage.Persistence;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Contacts.Core.Services;

/// <summary>
/// Every public method here queues a command on the spooler and swallows
/// OperationCanceledException, so a cancelled request completes quietly instead of faulting the
/// caller.
/// </summary>
internal class ContactsCommandExecutor : IContactsCommandsExecutor
{
    private readonly IContactsSpooler spooler;
    private readonly IContactsAccountDbContext dbContext;

    public ContactsCommandExecutor(IContactsSpooler spooler, IContactsAccountDbContext dbContext)
    {
        this.spooler = spooler;
        this.dbContext = dbContext;
    }

    public async Task ExecuteFolderCommandsAsync(ulong folderId, CancellationToken cancellationToken = default)
    {
        try
        {
            // The folder id is not passed on: a client-to-server sync command always covers the
            // whole account.
            await spooler.ExecuteCommandAsync(new SyncClientToServerCommand(), ExecutionPriority.Foreground, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // task is aborted as soon as its being posted
        }
    }

    public async Task ExecuteOpenFolderAsync(ulong folderId, CancellationToken cancellationToken)
    {
        try
        {
            await spooler.ExecuteCommandAsync(new SyncFolderServerToClientCommand(folderId), ExecutionPriority.Foreground, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // task is aborted as soon as its being posted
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
            // task is aborted as soon as its being posted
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
            // task is aborted as soon as its being posted
        }
    }

    public async Task SyncClientToServerAsync(CancellationToken cancellationToken = default, bool backgroundPriority = false)
    {
        try
        {
            // Queued at Background priority when backgroundPriority is set, otherwise at Foreground priority.
            await spooler.ExecuteCommandAsync(new SyncClientToServerCommand(), backgroundPriority ? ExecutionPriority.Background : ExecutionPriority.Foreground, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // task is aborted as soon as its being posted
        }
    }

    public async Task SyncClientToServerAsync(ulong folderId, CancellationToken cancellationToken = default)
    {
        try
        {
            // Ignores folderId and always runs at Background priority.
            await spooler.ExecuteCommandAsync(new SyncClientToServerCommand(), ExecutionPriority.Background, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // task is aborted as soon as its being posted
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
            // task is aborted as soon as its being posted
        }
    }

    public async Task SyncServerToClientAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default)
    {
        try
        {
            // The folder tree is synced first so the subscribed-folder lookup below reads the
            // updated folder list.
            await SyncFolderTreeAsync(executionPriority, false, cancellationToken);

            // Sync all subscribed address book folders
            var subscribedFolders = dbContext.Folders.FindByResourceTypeAndSyncStatus(ResourceTypes.AddressBook, SyncStatus.Synced).Select(f => f.Id).ToList();
            var tasks = new List<Task>();

            foreach (var id in subscribedFolders)
            {
                // Each folder sync runs at Normal priority, not the priority passed in, and all
                // are queued before any is awaited.
                tasks.Add(ExecuteSyncFolderServerToClientAsync(id, ExecutionPriority.Foreground, cancellationToken));
            }

            // With no subscribed folders this completes at once; a cancellation in any folder task
            // lands in the catch below.
            await Task.WhenAll(tasks);
        }
        catch (OperationCanceledException)
        {
            // task is aborted as soon as its being posted
        }
    }

    public async Task SyncFolderTreeAsync(ExecutionPriority executionPriority, bool allowReprioritization, CancellationToken cancellationToken = default)
    {
        try
        {
            await spooler.ExecuteCommandAsync(new SyncFolderTreeCommand(), executionPriority, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // task is aborted as soon as its being posted
        }
    }
}
