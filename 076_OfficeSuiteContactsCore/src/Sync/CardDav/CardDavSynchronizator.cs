/*
 * Runs one full contacts synchronization for an account. It makes sure the local folders exist,
 * pushes local changes, and then pulls server changes. Only if cancellation was not requested does
 * it store the new last-sync time and publish a completion event carrying both the previous time
 * and the new one. Every exception is logged and none reaches the caller, so a failed run looks
 * like a finished call that published no completion event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.CommandExecutor;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core.Sync.CardDav
{
    public class CardDavSynchronizator : ISynchronizator
    {
        private readonly ILogger logger;
        private readonly IContactsFolderStructure folderStructure;
        private readonly IContactsCommandsExecutor commandExecutor;
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IObserver<SynchronizationCompletedEventArgs> synchronizationCompletedObserver;

        public CardDavSynchronizator(
            IContactsCommandsExecutor commandExecutor,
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

        public async Task SynchronizeAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                folderStructure.EnsureLocalFolders();
                // Resolves to the overload that takes a token and an optional flag, which posts at
                // Normal priority. The pull below runs at Immediate.
                await commandExecutor.SyncClientToServerAsync(cancellationToken);
                await commandExecutor.SyncServerToClientAsync(ExecutionPriority.Immediate, cancellationToken);
                // With ContactsCommandExecutor, each sync call swallows
                // OperationCanceledException, so this check is what keeps a cancelled run from
                // advancing the stored sync time.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                DateTime? previousSyncDateUtc = accountSettingsService.GetValue(ContactsAccountSettingsDefinitions.LastSyncDateTimeUTC);
                // A stored value equal to the setting's default is taken to mean no earlier sync,
                // so subscribers receive null instead of that default.
                if (previousSyncDateUtc == ContactsAccountSettingsDefinitions.LastSyncDateTimeUTC.DefaultValue)
                {
                    previousSyncDateUtc = null;
                }
                // The time is taken after the pull completes. The same value is stored and
                // published, so the setting and the event always match.
                var syncDateUtc = DateTime.UtcNow;
                // The setting is written before observers are notified, so a subscriber that reads
                // it sees the new time.
                accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.LastSyncDateTimeUTC, syncDateUtc);
                synchronizationCompletedObserver.OnNext(new SynchronizationCompletedEventArgs { PreviousSyncDateUtc = previousSyncDateUtc, SyncDateUtc = syncDateUtc });
            }
            catch (AggregateException e)
            {
                // AggregateException must be caught before Exception, because it derives from it.
                // Both branches only log.
                logger.LogException(e);
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
        }
    }
}
