/*
 * Runs one synchronization pass for a contacts account. It ensures the local folders exist, pushes
 * local changes to the server, then pulls server changes. Only after both does it store the new
 * last-sync time and publish a SynchronizationCompletedEventArgs with the previous and current
 * times. Every exception is logged and swallowed, so callers never see a failure. When a step
 * before the timestamp throws, the stored time stays as it was and no notification is sent.
 */
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync;

public class ContactsSynchronizator : ISynchronizator
{
    private readonly ILogger logger;
    private readonly IContactsFolderStructure folderStructure;
    private readonly IContactsCommandsExecutor commandExecutor;
    private readonly IAccountSettingsService accountSettingsService;
    private readonly IObserver<SynchronizationCompletedEventArgs> synchronizationCompletedObserver;

    public ContactsSynchronizator(IContactsCommandsExecutor commandExecutor,
        IContactsFolderStructure folderStructure,
        ILogger logger,
        IAccountSettingsService accountSettingsService,
        IObserver<SynchronizationCompletedEventArgs> synchronizationCompletedObserver)
    {
        this.logger = logger;
        this.folderStructure = folderStructure;
        this.commandExecutor = commandExecutor;
        this.accountSettingsService = accountSettingsService;
        this.synchronizationCompletedObserver = synchronizationCompletedObserver;
    }

    /// <summary>
    /// The token is passed to both executor calls. The explicit check after the pull makes a
    /// cancelled pass return quietly, without touching the last-sync time or notifying observers.
    /// </summary>
    public async Task SynchronizeAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            this.folderStructure.EnsureLocalFolders();

            await this.commandExecutor.SyncClientToServerAsync(cancellationToken);
            await this.commandExecutor.SyncServerToClientAsync(ExecutionPriority.Background, cancellationToken);
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            DateTime? previousSyncDateUtc = accountSettingsService.GetValue(ContactsAccountSettingsDefinitions.LastSyncDateTimeUTC);
            // A stored value equal to the definition's default is treated as "never synced". The
            // first completed pass therefore reports PreviousSyncDateUtc as null rather than the
            // default date.
            if (previousSyncDateUtc == ContactsAccountSettingsDefinitions.LastSyncDateTimeUTC.DefaultValue)
            {
                previousSyncDateUtc = null;
            }

            // Taken after the pull has finished, so the stored time marks the completion of this
            // pass, not its start.
            var syncDateUtc = DateTime.UtcNow;
            accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.LastSyncDateTimeUTC, syncDateUtc);

            this.synchronizationCompletedObserver.OnNext(
                new SynchronizationCompletedEventArgs
                {
                    PreviousSyncDateUtc = previousSyncDateUtc,
                    SyncDateUtc = syncDateUtc,
                });
        }
        catch (AggregateException exception)
        {
            // Aggregate exceptions are logged like any other error
            logger.LogError(exception);
        }
        catch (Exception exception)
        {
            // Any OperationCanceledException thrown by the awaited calls also lands here, since it
            // derives from Exception, and is logged as an error.
            logger.LogError(exception);
        }
    }
}
