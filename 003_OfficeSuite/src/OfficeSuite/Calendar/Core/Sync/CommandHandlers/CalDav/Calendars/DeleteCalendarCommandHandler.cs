/*
 * Handles DeleteCalendarCommand by removing a calendar folder from the CalDAV server and then from
 * local storage. Execute loads the folder by id. DeleteFolder acts only when the folder carries
 * DeleteInProgress. A folder without a RemoteId is removed locally at once. Otherwise an HTTP
 * DELETE goes to the URI rebuilt from RemoteId, and the folder and its events are removed locally
 * when the server answers 200, 204 or 202. Cancellation and interrupted connections propagate with
 * the flag left set. A forbidden response clears the flag and rethrows, and any other exception is
 * logged and clears the flag without being rethrown.
 */
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Metadata;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Commands.Calendars;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Net;
using System.Threading.Tasks;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Calendars
{
    internal class DeleteCalendarCommandHandler : CalendarCommandHandler<DeleteCalendarCommand>
    {
        #region Construction

        public DeleteCalendarCommandHandler(
            IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver,
            IHttpRequestExecutor requestExecutor,
            IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory,
            ILogger logger,
            ICalendarAddressService addressService,
            IAccountSettingsService accountSettingsService,
            IObserver<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObserver,
            IServerDatasetService datasetService,
            IDatasetProvider datasetProvider,
            IUniqueIdentifierService uniqueIdentifierService
            )
            : base(
                  stateChangedObserver,
                  requestExecutor,
                  accountDbContextFactory,
                  logger,
                  addressService,
                  accountSettingsService,
                  calendarOperationSuccessfullyExecutedObserver,
                  datasetService,
                  datasetProvider,
                  uniqueIdentifierService
                  )
        {
        }
        #endregion

        #region Methods

        public override async Task Execute(DeleteCalendarCommand command, CommandExecutionContext context)
        {
            Folder folder = null;
            // The read-only context only serves the lookup and is disposed before the server
            // request.
            using (var dbReadOnlyContext = ContextFactory.CreateReadOnly())
            {
                folder = dbReadOnlyContext.Folders.Where(f => f.Id == command.FolderId).SingleOrDefault();
            }
            if (folder != null)
            {
                await DeleteFolder(folder, context);
            }
            else
            {
                Logger.Log(LogType.Warning, $"{nameof(DeleteCalendarCommandHandler) }: Folder with Id {command.FolderId} was not found");
            }
        }

        private async Task DeleteFolder(Folder folder, CommandExecutionContext context)
        {
            try
            {
                // Without DeleteInProgress the method does nothing, and no flag is changed.
                if (folder.FolderFlags.HasFlag(FolderFlags.DeleteInProgress))
                {
                    // A folder with no RemoteId has no server calendar to address, so only the
                    // local rows are removed.
                    if (folder.RemoteId == null)
                    {
                        Logger.Log(LogType.Info, "Folder doesn't have RemoteId");
                        DeleteFolderAndEvents(folder);
                        return;
                    }
                    var calendarUri = AddressService.BuildResourceUri(folder.RemoteId);
                    var httpResponse = await RequestExecutor.ExecuteAsync(new DeleteHttpRequest(calendarUri), context.GracefulToken);
                    // Any other status, such as 404 or 207, falls through with no exception, and
                    // the folder stays marked DeleteInProgress.
                    if (httpResponse.StatusCode == HttpStatusCode.OK || httpResponse.StatusCode == HttpStatusCode.NoContent || httpResponse.StatusCode == HttpStatusCode.Accepted)
                    {
                        DeleteFolderAndEvents(folder);
                        return;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates untouched, so the folder keeps DeleteInProgress.
                throw;
            }
            catch (Protocols.Http.Exceptions.RequestForbiddenException)
            {
                // A failure while clearing the flag is swallowed, so the forbidden exception is
                // the one rethrown and the folder stays in place.
                try
                {
                    ClearFolderFlags(folder, FolderFlags.DeleteInProgress);
                }
                catch
                {
                }
                throw;
            }
            catch (Protocols.Http.Exceptions.ConnectionInterruptedException)
            {
                // An interrupted connection propagates with the flag still set, just like
                // cancellation.
                throw;
            }
            catch (Exception e)
            {
                // Other exceptions end here: they are logged, the deletion is abandoned by
                // clearing DeleteInProgress, and they are not rethrown; an error from
                // ClearFolderFlags itself is not caught.
                Logger.LogException(e);
                ClearFolderFlags(folder, FolderFlags.DeleteInProgress);
            }
        }
        #endregion
    }
}
