/*
 * Regenerates the unique identifier of every event dataset stored in the command's folder. Execute
 * fetches the datasets by folder id and builds a new identifier from each dataset's component
 * identifier and the folder. It passes that to the dataset service along with the command's
 * SetSyncFlag value. All the work is synchronous, so Execute returns a completed task.
 */
using System;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Commands.Calendars;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Storage.Interfaces;
using OfficeSuite.Calendar.Core.Sync.Services.Options;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Calendars
{
    internal class UpdateCalendarEventsUniqueIdentifierCommandHandler : CalendarCommandHandler<UpdateCalendarEventsUniqueIdentifierCommand>
    {
        public UpdateCalendarEventsUniqueIdentifierCommandHandler(IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver,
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

        private Folder GetFolder(int folderId)
        {
            using var accountContext = ContextFactory.Create();
            return accountContext.Folders.Where(f => f.Id == folderId).FirstOrDefault();
        }


        public override Task Execute(UpdateCalendarEventsUniqueIdentifierCommand command, CommandExecutionContext context)
        {
            // Looks up the datasets by command.Folder.Id. The same Folder object is then used to
            // generate each identifier.
            var eventDatasets = DatasetProvider.GetByFolderId(command.Folder.Id);
            foreach (var item in eventDatasets)
            {
                // The identifier depends on both the component identifier and the folder. Datasets
                // with the same component identifier in this folder get the same value.
                var uniqueIdentifier = UniqueIdentifierService.GenerateUniqueIdentifier(item.ComponentIdentifier, command.Folder);
                // SetSyncFlag is passed through unchanged, so the command decides whether the
                // update also changes the sync flag.
                DatasetService.UpdateUniqueIdentifier(item, new UpdateUniqueIdentifierOptions {
                    NewUniqueIdentifier = uniqueIdentifier,
                    SetSyncFlag = command.SetSyncFlag
                });
            }
            return Task.CompletedTask;
        }
    }
}
