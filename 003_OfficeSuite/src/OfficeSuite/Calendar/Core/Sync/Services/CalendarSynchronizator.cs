/*
 * Runs one synchronization pass for an account. It ensures the local folders exist, pushes client
 * changes, then pulls server changes. After that it stores the new last-sync time, publishes both
 * the previous and new times, and, if the flag is set, migrates local folders to the server.
 * Exceptions do not leave the method. A cancellation wrapped in an AggregateException and a
 * CommandException caused by an HTTP 403 are swallowed silently, and every other exception is
 * logged.
 */
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Exceptions;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Protocols.Http;

namespace OfficeSuite.Calendar.Core.Sync.Services
{
    public class CalendarSynchronizator : ISynchronizator
    {
        private readonly ILogger logger;
        private readonly ICalendarFolderStructure folderStructure;
        private readonly ICalendarCommandsExecutor commandExecutor;
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IObserver<SynchronizationCompletedEventArgs> synchronizationCompletedObserver;

        public CalendarSynchronizator(ICalendarCommandsExecutor commandExecutor, ICalendarFolderStructure folderStructure, ILogger logger, IAccountSettingsService accountSettingsService, IObserver<SynchronizationCompletedEventArgs> synchronizationCompletedObserver)
        {
            this.logger = logger;
            this.folderStructure = folderStructure;
            this.commandExecutor = commandExecutor;
            this.accountSettingsService = accountSettingsService;
            this.synchronizationCompletedObserver = synchronizationCompletedObserver;
        }

        /// <inheritdoc />
        public async Task SynchronizeAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                folderStructure.EnsureLocalFolders();
                // Client changes are sent before server changes are fetched. The pull is run at
                // foreground priority.
                await commandExecutor.SyncClientToServerAsync(cancellationToken: cancellationToken);
                await commandExecutor.SyncServerToClientAsync(executionPriority: ExecutionPriority.Foreground, cancellationToken);
                // If cancellation arrives after the pull, the method returns without updating the
                // stored time, without publishing an event and without trying the migration.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                DateTime? previousSyncDateUtc = accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC);
                // The definition's default value stands for "never synced", so on a first sync
                // subscribers receive a null PreviousSyncDateUtc.
                if (previousSyncDateUtc == CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC.DefaultValue) previousSyncDateUtc = null;
                
                // The same value is stored and published, so the setting and the event always
                // agree.
                var nowUtc = DateTime.UtcNow;
                accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC, nowUtc);
                synchronizationCompletedObserver.OnNext(new SynchronizationCompletedEventArgs
                {
                    PreviousSyncDateUtc = previousSyncDateUtc,
                    SyncDateUtc = nowUtc
                });

                // The migration is attempted only after a full sync pass has completed and been
                // recorded.
                if (accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.NeedsImportFromLocalAccount))
                {
                    logger.LogInfo("Attempting to migrate local account to server account");
                    try
                    {
                        await commandExecutor.ExecuteMigrateLocalFoldersToServerAsync(cancellationToken);
                        // The flag is cleared only here and in the general failure handler below.
                        // A cancellation skips both, so the flag stays set and the migration is
                        // retried on the next sync.
                        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.NeedsImportFromLocalAccount, false);
                        logger.LogInfo("Successfully migrated local account");
                    }
                    catch (OperationCanceledException)
                    {

                    }
                    catch (Exception exception)
                    {
                        logger.LogInfo("Failed to migrate local account to server");
                        logger.LogError(exception);
                        // A non-cancellation failure also clears the flag, so the migration is not
                        // attempted again after an error.
                        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.NeedsImportFromLocalAccount, false);
                    }
                }
            }
            catch (AggregateException aggregateException) when (aggregateException.Flatten().InnerExceptions.All(e => e is OperationCanceledException))
            {
                //Expected due to cancellations if any
            }
            catch (CommandException ex) when (ex.InnerException is HttpException { StatusCode: 403 })
            {
            }
            catch (Exception ex)
            {
                // This also catches an OperationCanceledException that is thrown directly, not
                // wrapped in an AggregateException, from the sync steps, so such a cancellation is
                // logged as an error.
                logger.LogError(ex);
            }
        }
    }
}
