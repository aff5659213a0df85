/*
 * Pushes a calendar folder's display name and color to the server, then clears the folder's
 * IsUpdating flag. Execute loads the folder by id from a read-only context and passes it to
 * UpdateCalendar. UpdateCalendar sends one update request for each property from
 * GetPropertiesForUpdate. Cancellation and interrupted connections pass out of both methods and
 * leave IsUpdating set. Other failures still clear the flag, and Execute logs and swallows them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Commands.Calendars;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using Protocols = OfficeSuite.Protocols.Http.Dav.Domain.Protocol;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropPatch;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Storage.Interfaces;
using OfficeSuite.Calendar.Core.DataProviders;
using System;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Calendars
{
    internal class UpdateCalendarCommandHandler : CalendarCommandHandler<UpdateCalendarCommand>
    {
        public UpdateCalendarCommandHandler(IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver,
            IHttpRequestExecutor requestExecutor,
            IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory, ILogger logger,
            ICalendarAddressService addressService,
            IAccountSettingsService accountSettingsService,
            IObserver<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObserver,
            IServerDatasetService datasetService, IDatasetProvider datasetProvider,
            IUniqueIdentifierService uniqueIdentifierService) 
            : base(stateChangedObserver, requestExecutor, accountDbContextFactory,
                logger, addressService, accountSettingsService, calendarOperationSuccessfullyExecutedObserver,
                datasetService, datasetProvider, uniqueIdentifierService)
        {
        }


        public override async Task Execute(UpdateCalendarCommand command, CommandExecutionContext context)
        {
            Folder folder = null;

            try
            {
                using (var accountContext = ContextFactory.CreateReadOnly())
                {
                    // SingleOrDefault throws if two folders share the id. The general catch below
                    // logs that.
                    folder = accountContext.Folders.Where(f => f.Id == command.FolderId).SingleOrDefault();
                }

                if (folder is not null)
                {
                    await UpdateCalendar(folder, context);
                    return;
                }
                // A missing folder is not an error here. The command only logs a warning and
                // finishes.
                Logger.Log(LogType.Warning,
                    $"{nameof(UpdateCalendarCommandHandler)}: Folder with Id {command.FolderId} doesn't exist in our cache.");
            }
            catch (OperationCanceledException)
            {
                // Cancellation and connection interruptions are rethrown to the caller. All other
                // exceptions are only logged.
                throw;
            }
            catch (ConnectionInterruptedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private async Task UpdateCalendar(Folder folder, CommandExecutionContext context)
        {
            // Starts true, so the flag is cleared unless a cancel or connection-interruption path
            // sets this to false first.
            var clearFolderFlags = true;

            try
            {
                // Local and Special folders send no requests, but the finally block still clears
                // their IsUpdating flag.
                if (!folder.FolderFlags.HasFlag(FolderFlags.Local) && !folder.FolderFlags.HasFlag(FolderFlags.Special))
                {
                    var propertiesForUpdate = GetPropertiesForUpdate(folder);

                    // Each property goes in its own request holding a single-entry dictionary. Two
                    // properties mean two round trips to the folder's resource URI.
                    foreach (var propertyForUpdate in propertiesForUpdate)
                    {
                        var requestProperty = new Dictionary<System.Xml.Linq.XName, string>()
                        {
                            {propertyForUpdate.Key, propertyForUpdate.Value},
                        };

                        var folderFullUri = AddressService.BuildResourceUri(folder.RemoteId);

                        await RequestExecutor.ExecuteAsync(
                            new UpdateEntityRequest(folderFullUri, requestProperty),
                            context.GracefulToken);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Keeps IsUpdating set when the operation is cancelled.
                clearFolderFlags = false;
                throw;
            }
            catch (RequestForbiddenException)
            {
                // A forbidden response is rethrown but still clears the flag, because
                // clearFolderFlags stays true.
                throw;
            }
            catch (ConnectionInterruptedException)
            {
                clearFolderFlags = false;
                throw;
            }
            finally
            {
                if (clearFolderFlags)
                {
                    ClearFolderFlags(folder, FolderFlags.IsUpdating);
                }
            }
        }

        /// <summary>
        /// Maps the DAV display name to folder.Name and the iCal calendar color to folder.Color.
        /// </summary>
        private IDictionary<System.Xml.Linq.XName, string> GetPropertiesForUpdate(Folder folder)
        {
            return new Dictionary<System.Xml.Linq.XName, string>()
            {
                { Protocols.Dav.DisplayName, folder.Name},
                { Protocols.iCal.CalendarColor, folder.Color},
            };
        }
    }
}
