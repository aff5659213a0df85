/*
 * Turns one client-side calendar change into a single follow-up command on the command bus, chosen
 * from the calendar's folder flags. The flags are tested in a fixed order (Deleted, then New, then
 * Modified), and only the first match is sent. The new command runs under the same execution
 * context. A calendar with none of these flags is left alone.
 */
using System;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Common.Data.EntityModels;
using OfficeSuite.Calendar.Common.Data.Mapper;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Base;
using OfficeSuite.Calendar.Core.Sync.Commands.Calendars;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Domain.Imported.ServerToClient;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Storage.Interfaces;
using OfficeSuite.Calendar.Core.Sync.Operations.Shared;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync.CheckpointRevisions;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Data.Commands;
using OfficeSuite.Organizer.Core.Sync.Data.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Exceptions;
using OfficeSuite.Organizer.Core.Sync.Helpers;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.ClientToServer
{
    /// <summary>
    /// Uses the base class only for the services it needs; the work itself goes to the command bus.
    /// </summary>
    class SyncCalendarCommandHandler : CalDavCommandHandler<SyncCalendarCommand>
    {
        /// <summary>
        /// Every dependency except the command bus goes straight to the base constructor.
        /// </summary>
        public SyncCalendarCommandHandler(
            IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver,
            IHttpRequestExecutor requestExecutor,
            IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory,
            ILogger logger,
            ICalendarAddressService addressService,
            IAccountSettingsService accountSettingsService,
            IObserver<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObserver,
            ICommandBus commandBus,
            IServerDatasetService datasetService,
            IDatasetProvider datasetProvider)
            : base(stateChangedObserver, requestExecutor, accountDbContextFactory, logger, addressService, accountSettingsService, calendarOperationSuccessfullyExecutedObserver, datasetService, datasetProvider)
        {
            CommandBus = commandBus;
        }

        /// <summary>
        /// Set once in the constructor and used by Execute to send the chosen command.
        /// </summary>
        protected ICommandBus CommandBus { get; }

        /// <summary>
        /// Awaits the sent command, so its failures reach the caller; flags other than these three
        /// do nothing.
        /// </summary>
        public override async Task Execute(SyncCalendarCommand command, CommandExecutionContext context)
        {
            // Deleted wins over the other flags: New | Deleted sends only a delete, so a calendar
            // made and removed locally is not created first.
            if (command.FolderFlags.HasFlag(FolderFlags.Deleted))
            {
                await CommandBus.Execute<DeleteCalendarCommand, CommandExecutionContext>(
                    new DeleteCalendarCommand(command.CalendarId), context);
            }
            else if (command.FolderFlags.HasFlag(FolderFlags.New))
            {
                // Create is only reached when Deleted is not set; New | Modified sends just this
                // create.
                await CommandBus.Execute<CreateCalendarCommand, CommandExecutionContext>(
                    new CreateCalendarCommand(command.CalendarId, recreate: false, isUpload: true), context);
            }
            else if (command.FolderFlags.HasFlag(FolderFlags.Modified))
            {
                // Reached only when neither Deleted nor New is set.
                await CommandBus.Execute<UpdateCalendarCommand, CommandExecutionContext>(
                    new UpdateCalendarCommand(command.CalendarId), context);
            }
        }
    }
}
