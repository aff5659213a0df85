/*
 * Handles CreateCalendarCommand by creating a server calendar for a folder that already exists
 * locally. Execute loads the folder, and CreateCalendar looks up its parent and builds a new
 * calendar URI under the parent's RemoteId. It then sends the create request. On success it
 * records the new path as the folder's RemoteId, reads the calendar's properties back from the
 * server and dispatches UpdateCalendarEventsUniqueIdentifierCommand through the command bus.
 * Failures are handled by exception type, and every caught exception is rethrown after its local
 * cleanup.
 */
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Metadata;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Commands.Calendars;
using OfficeSuite.Calendar.Core.Sync.Services.Options;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.MkCalendar;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Extensions;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Calendars
{
    internal class CreateCalendarCommandHandler : CalendarCommandHandler<CreateCalendarCommand>
    {
        #region Construction

        public CreateCalendarCommandHandler(
            IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver,
            IHttpRequestExecutor requestExecutor,
            IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory,
            ILogger logger,
            ICalendarAddressService addressService,
            IServerDatasetService datasetService,
            IDatasetProvider datasetProvider,
            IAccountSettingsService accountSettingsService,
            IObserver<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObserver,
            IUniqueIdentifierService uniqueIdentifierService,
            ICommandBus commandBus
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
            CommandBus = commandBus;
        }
        #endregion
        #region Properties

        public ICommandBus CommandBus { get; }

        #endregion

        #region Methods
        public override async Task Execute(CreateCalendarCommand command, CommandExecutionContext context)
        {
            Folder folder = null;
            // A read-only context is enough for the lookup and is disposed before any network work
            // starts; SingleOrDefault yields null when no folder has the id.
            using (var dbContext = ContextFactory.CreateReadOnly())
            {
                folder = dbContext.Folders.Where(f => f.Id == command.FolderId).SingleOrDefault();
            }
            if (folder != null)
            {
                // Both options come straight from the command: whether the follow-up command sets
                // the sync flag, and whether events are deleted when creation fails.
                await CreateCalendar(folder, context, command.SetSyncFlag, command.DeleteEventsOnFailure);
            }
            else
            {
                Logger.Log(LogType.Warning, $"{nameof(CreateCalendarCommandHandler) }: Folder with Id {command.FolderId} doesn't exist.");
            }
        }

        private async Task<CreateCalendarResult> ExecuteCreateCalendarRequest(Uri uri, string name, string color, System.Threading.CancellationToken cancellationToken)
        {
            return await RequestExecutor.ExecuteAsync(new CreateCalendarRequest(uri, name, color), cancellationToken);
        }

        /// <summary>
        /// Fetches the newly created collection with ChildCalendarsRequest and uses only its first
        /// entry. When the server returns null or nothing, the folder keeps just the RemoteId set
        /// by the caller and no follow-up command is sent.
        /// </summary>
        private async Task UpdateCalendarWithServerData(Folder calendarFolder, Uri newCalendarUri, CommandExecutionContext context, bool setSyncFlag)
        {
            var serverResult = await RequestExecutor.ExecuteAsync(new ChildCalendarsRequest(newCalendarUri), context.GracefulToken);
            var calendarResult = serverResult?.FirstOrDefault();
            if (calendarResult != null)
            {
                var folderEntity = calendarResult.ToFolderEntity();
                // Copies the server's properties into the same Folder instance that is then passed
                // to the follow-up command.
                calendarFolder.UpdateFrom(folderEntity);
                await CommandBus.Execute(new UpdateCalendarEventsUniqueIdentifierCommand(calendarFolder, setSyncFlag), context);
            }
        }

        private async Task<bool> CreateCalendar(Folder calendarFolder, CommandExecutionContext context, bool setSyncFlag, bool deleteEventsOnFailure)
        {
            Folder parentFolderEntity;
            using (var dbReadOnlyContext = ContextFactory.CreateReadOnly())
            {
                parentFolderEntity = dbReadOnlyContext.Folders.Where(f => f.Id == calendarFolder.ParentFolderId).SingleOrDefault();
            }
            // A folder already marked DeleteInProgress is not created on the server; it falls
            // straight through to return false.
            if (calendarFolder != null && !calendarFolder.FolderFlags.HasFlag(FolderFlags.DeleteInProgress))
            {
                // The new calendar's path is built under the parent's remote path, so a parent
                // that is missing locally or has no RemoteId only produces a warning.
                if (parentFolderEntity != null && parentFolderEntity.RemoteId != null)
                {
                    // Stays true unless cancellation or an interrupted connection occurs, so the
                    // finally block clears CreateInProgress after success, after a non-succeeded
                    // result, and after other failures.
                    var clearFolderFlags = true;
                    // A fresh GUID string is appended as the last path segment under the parent's
                    // RemoteId, and AddressService turns that path into the absolute URI used for
                    // the request.
                    var uniqueId = Guid.NewGuid();
                    var newPath = parentFolderEntity.RemoteId.UrlCombine(uniqueId.ToString());
                    var newCalendarUri = AddressService.BuildResourceUri(newPath);
                    try
                    {
                        var createCalendarResult = await ExecuteCreateCalendarRequest(newCalendarUri, calendarFolder.Name, calendarFolder.Color,
                            context.GracefulToken);
                        // A result that is not Succeeded raises no exception: RemoteId stays
                        // unset, and only the flag clearing in finally happens.
                        if (createCalendarResult.Succeeded)
                        {
                            // Only the path is stored; the delete handler later rebuilds the full
                            // URI from it with BuildResourceUri.
                            calendarFolder.RemoteId = newCalendarUri.AbsolutePath;
                            await UpdateCalendarWithServerData(calendarFolder, newCalendarUri, context, setSyncFlag);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation leaves the folder marked CreateInProgress.
                        clearFolderFlags = false;
                        throw;
                    }
                    catch (Protocols.Http.Exceptions.RequestForbiddenException)
                    {
                        // Failures while removing the folder locally are swallowed, so the
                        // forbidden exception is the one that propagates.
                        try
                        {
                            DeleteFolderAndEvents(calendarFolder);
                        }
                        catch
                        {

                        }
                        throw;
                    }
                    catch (Protocols.Http.Exceptions.ConnectionInterruptedException)
                    {
                        // An interrupted connection, like cancellation, keeps the CreateInProgress
                        // flag set on the folder.
                        clearFolderFlags = false;
                        throw;
                    }
                    catch (Exception)
                    {
                        // For any other failure the folder stays, and its events are removed only
                        // when the command asked for that.
                        if (deleteEventsOnFailure)
                        {
                            DeleteDependentEvents(calendarFolder);
                        }
                        throw;
                    }
                    finally
                    {
                        // Finally also runs when an exception is rethrown, so the flag is cleared
                        // before the exception leaves the method.
                        if (clearFolderFlags)
                        {
                            ClearFolderFlags(calendarFolder, FolderFlags.CreateInProgress);
                        }
                    }
                }
                else
                {
                    Logger.Log(LogType.Warning, $"CalDavCreateCalendarCommand: Folder with Id {calendarFolder?.ParentFolderId} doesn't exist in our cache.");
                }
            }

            return false;
        }
        #endregion
    }
}
