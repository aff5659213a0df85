/*
 * Provides an IMAP mail account that passes every service to the shared mail-account base and also
 * keeps the IMAP spooler for its own use. When the account goes online, it starts a background
 * polling loop that asks the spooler whether the server changed. On each pass it queues a
 * folder-tree sync and per-folder server-to-client syncs as the check reports, waits for them or
 * for cancellation, and records the sync time. It then sleeps five minutes before checking again,
 * and cancellation of the token ends the loop.
 */
namespace OfficeSuite.Mail.Core
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using QuareFen;
    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Common;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Mail.Storage.Data;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Common.Enums;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Configuration;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;

    internal class ImapMailAccount : MailAccount, IImapAccount
    {
        /// <summary>
        /// The same instance also goes to the base constructor; it is kept here typed as the IMAP
        /// spooler so the IMAP commands below can be sent to it.
        /// </summary>
        private readonly Imap.IImapSpooler imapSpooler;

        public override ProtocolType ProtocolType => ProtocolType.Imap;

        public ImapMailAccount(
            Account account,
            IDatabaseCleaner databaseCleaner,
            IMailMessageLoader mailMessageLoader,
            IAccountSettingsService accountSettingsService,
            ILogger logger,
            Imap.IImapSpooler imapSpooler,
            IOutboundSpooler outboundSpooler,
            IMailAccountSettings mailAccountSettings,
            IDispatcher uiDispatcher,
            IFolderDataService folderDataService,
            Interfaces.IMailFolderStructure folderStructure,
            IMailMessageDataService mailMessageDataService,
            IRemoteService commandsService,
            ISearchService searchService,
            IMailAddressDataService mailAddressDataService,
            IMessagePartDataService messagePartDataService,
            IObservable<Organizer.Core.Messages.ActivityInfo> activityObservable,
            IMailAccountIndexDbContext mailAccountIndexDbContext,
            IAccountCredentials accountCredentials,
            ICertificatesSettingsHelper certificatesSettingsHelper,
            IMailAccountIndexer mailAccountIndexer,
            Organizer.Core.Threading.IThreadPoolDispatcher flagChangeDispatcher,
            Organizer.Core.Interfaces.IEventsBuffer eventsBuffer,
            IGlobalSettings globalSettings,
            Organizer.Storage.IMigrationResultHandler migrationResultHandler,
            IMailMetadataService mailMetadataService,
            IMailSynchronizator synchronizator,
            IMailMessagePartDownloader mailMessagePartDownloader,
            IMailMessageThreadProcessor mailMessageThreadProcessor,
            IMailMessageThreadService mailMessageThreadService,
            ITranslationDataService translationDataService,
            IMailAccountPartContentDbContext mailAccountPartContentDbContext,
            IMailAccountDbContext mailAccountDbContext,
            IAccessToken accessToken,
            IAccountRemoteItemIdMapProvider remoteItemIdMapProvider)
            : base(
                account,
                databaseCleaner,
                mailMessageLoader,
                accountSettingsService,
                logger,
                imapSpooler,
                outboundSpooler,
                mailAccountSettings,
                uiDispatcher,
                folderDataService,
                folderStructure,
                mailMessageDataService,
                commandsService,
                searchService,
                mailAddressDataService,
                messagePartDataService,
                activityObservable,
                mailAccountIndexDbContext,
                accountCredentials,
                certificatesSettingsHelper,
                mailAccountIndexer,
                flagChangeDispatcher,
                eventsBuffer,
                globalSettings,
                migrationResultHandler,
                mailMetadataService,
                synchronizator,
                mailMessagePartDownloader,
                mailMessageThreadProcessor,
                mailMessageThreadService,
                translationDataService,
                mailAccountPartContentDbContext,
                mailAccountDbContext,
                accessToken,
                remoteItemIdMapProvider)
        {
            this.imapSpooler = imapSpooler;
        }

        /// <summary>
        /// Each pass runs one check and then one sleep, so the first check happens right after
        /// going online rather than after a delay.
        /// </summary>
        private async Task StartPoolingForImapAccountChangesAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                logger.LogDebug($"{nameof(StartPoolingForImapAccountChangesAsync)}: check for account changes");
                try
                {
                    // A null result skips every sync and leaves the last sync time unchanged.
                    var result = await this.imapSpooler.ExecuteCommandAsync<Commands.CheckForAccountChangesCommand, Commands.CheckForAccountChangesResult>(new Commands.CheckForAccountChangesCommand(), Organizer.Core.Enums.ExecutionPriority.HighUI, cancellationToken);
                    if (result != null)
                    {
                        // All sync commands are queued before any is awaited, so this code sets no
                        // order between the folder-tree sync and the folder syncs.
                        var tasks = new List<Task>();

                        if (result.NeedFolderTreeSync)
                        {
                            tasks.Add(this.imapSpooler.ExecuteCommandAsync(new Commands.SyncFolderTreeCommand(true), Organizer.Core.Enums.ExecutionPriority.HighUI, cancellationToken));
                        }

                        // If no tree sync is needed and this list is empty, WhenAll over the empty
                        // list completes at once and only the timestamp is written.
                        foreach (var folderId in result.FolderIdsForSync)
                        {
                            tasks.Add(this.imapSpooler.ExecuteCommandAsync(new Commands.SyncFolderServerToClientCommand(folderId, true), Organizer.Core.Enums.ExecutionPriority.HighUI, cancellationToken));
                        }

                        using (var tokenTaskSource = new QuareFen.Threading.Tasks.CancellationTokenTaskSource(cancellationToken))
                        {
                            // WhenAny lets cancellation end the wait without the queued commands
                            // finishing. Because WhenAny returns the finished task instead of
                            // throwing, a failed sync command does not reach the catch blocks, and
                            // the timestamp below is still written.
                            await Task.WhenAny(Task.WhenAll(tasks), tokenTaskSource.Task);
                        }

                        // If the wait ended through cancellation, this throws so the timestamp is
                        // not written. The empty catch swallows the exception, and the loop falls
                        // through to the sleep, where the while check then stops it.
                        cancellationToken.ThrowIfCancellationRequested();

                        // This is reached only after every queued sync task has completed, whether
                        // or not it succeeded.
                        accountSettingsService.SetValue<DateTime>(MailAccountSettingsDefinitions.LastSyncDateTimeUTC, DateTime.UtcNow);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception exception)
                {
                    // Other exceptions, such as one from the change check itself, are logged and
                    // the loop carries on to the next pass.
                    logger.LogError(exception);
                }

                // 300,000 ms is five minutes between passes.
                var sleepTimeMs = 300_000;
                logger.LogDebug($"{nameof(StartPoolingForImapAccountChangesAsync)}: sleep for {sleepTimeMs}ms");

                using var cancellationTokenTaskSource = new QuareFen.Threading.Tasks.CancellationTokenTaskSource(cancellationToken);
                // Task.Delay is not given the token, so the token task is what lets cancellation
                // cut the sleep short. The using declaration disposes the source at the end of
                // each iteration.
                await Task.WhenAny(Task.Delay(sleepTimeMs), cancellationTokenTaskSource.Task);
            }
        }

        protected override async Task OnWentOnlineAsync(CancellationToken cancellationToken)
        {
            // The base online handling finishes before polling starts.
            await base.OnWentOnlineAsync(cancellationToken);
            // The polling task is not awaited, so this method returns at once while the loop runs
            // in the background until the token is cancelled.
            TrackRemoteServiceOperation(this.StartPoolingForImapAccountChangesAsync, cancellationToken, nameof(OnWentOnlineAsync)).Forget(logger);
        }
    }
}
