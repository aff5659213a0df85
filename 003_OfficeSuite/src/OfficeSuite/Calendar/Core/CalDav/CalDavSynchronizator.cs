/*
 * Runs one calendar synchronization pass. It ensures the local folders exist, pushes local changes
 * to the server, then pulls server changes at high priority. It then stores a new sync time and
 * publishes a completion notice that carries the previous and new times. If an account flag
 * requests it, the pass next migrates local folders to the server and clears the flag. Failures
 * are logged rather than rethrown, and a command failure wrapping an HTTP 403 is dropped without
 * logging.
 */
namespace OfficeSuite.Calendar.Core.CalDav
{
    using System;
    using System.Reactive;
    using System.Threading;
    using System.Threading.Tasks;
    using OfficeSuite.Calendar.Common;
    using OfficeSuite.Calendar.Core.EventArguments;
    using OfficeSuite.Calendar.Core.Interfaces;
    using OfficeSuite.Calendar.Storage.Persistance;
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Core;
    using OfficeSuite.Organizer.Core.Enums;
    using OfficeSuite.Organizer.Core.Exceptions;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;
    using OfficeSuite.Protocols.Http;
    using OfficeSuite.Storage.Interfaces;

    public class CalDavSynchronizator : ISynchronizator
    {
        private readonly ILogger logger;
        private readonly ICalendarFolderStructure folderStructure;
        private readonly ICalendarCommandsExecutor commandExecutor;
        private readonly IDbContextFactory<CalendarAccountDbContext> calendarContextFactory;
        private readonly IAccountSettingsService accountSettingsService;
        /// <summary>
        /// Receives one notice for each pass that reaches the timestamp step. A pass that ends
        /// early through cancellation or an exception sends nothing.
        /// </summary>
        private readonly IObserver<SynchronizationCompletedEventArgs> synchronizationCompletedObserver;

        public CalDavSynchronizator(
            ICalendarCommandsExecutor commandExecutor,
            ICalendarFolderStructure folderStructure,
            ILogger logger,
            IDbContextFactory<CalendarAccountDbContext> calendarContextFactory,
            IAccountSettingsService accountSettingsService,
            IObserver<SynchronizationCompletedEventArgs> synchronizationCompletedObserver)
        {
            this.logger = logger;
            this.folderStructure = folderStructure;
            this.commandExecutor = commandExecutor;
            this.calendarContextFactory = calendarContextFactory;
            this.accountSettingsService = accountSettingsService;
            this.synchronizationCompletedObserver = synchronizationCompletedObserver;
        }

        public async Task SynchronizeAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                this.folderStructure.EnsureLocalFolders();
                await this.commandExecutor.SyncClientToServerAsync(cancellationToken);
                await this.commandExecutor.SyncServerToClientAsync(ExecutionPriority.HighPriority, cancellationToken);
                // Cancellation is checked only here, after both sync directions. A cancelled pass
                // leaves the stored sync time unchanged and publishes no completion notice.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var previousSyncDate = (DateTime?)this.accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC);

                // The setting's default value marks an account that has never synced, so the first
                // pass reports a null previous time instead of that default.
                if (previousSyncDate == CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC.DefaultValue)
                {
                    previousSyncDate = null;
                }

                // The new timestamp is taken after both sync directions finish. It is saved before
                // the notice is sent and before any migration runs.
                var syncDateUtc = DateTime.UtcNow;
                this.accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC, syncDateUtc);

                this.synchronizationCompletedObserver.OnNext(new SynchronizationCompletedEventArgs { PreviousSyncDateUtc = previousSyncDate, SyncDateUtc = syncDateUtc });

                if (this.accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.NeedsImportFromLocalAccount))
                {
                    try
                    {
                        await this.commandExecutor.ExecuteMigrateLocalFoldersToServerAsync(cancellationToken);
                        this.logger.Log(LogType.Info, "Successfully migrated local account");
                    }
                    catch (Exception ex)
                    {
                        this.logger.Log(LogType.Error, "Failed to migrate local account to server");
                        this.logger.LogException(ex);
                    }
                    finally
                    {
                        // Cleared in finally, so migration is tried once each time the flag is
                        // set. A failure is logged but not retried on later passes.
                        this.accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.NeedsImportFromLocalAccount, false);
                    }
                }
            }
            catch (AggregateException ex)
            {
                this.logger.LogException(ex);
            }
            catch (CommandException commandException) when (commandException.InnerException is HttpException httpException && httpException.StatusCode is 403)
            {
            }
            catch (Exception ex)
            {
                // Other failures, including cancellation raised by the commands, are logged and
                // not rethrown, so the returned task completes normally.
                this.logger.LogException(ex);
            }
        }
    }
}
