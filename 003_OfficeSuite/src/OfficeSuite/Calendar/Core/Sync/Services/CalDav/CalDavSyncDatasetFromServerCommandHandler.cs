/*
 * Refreshes one local event dataset from a CalDav server. Execute validates the command, then
 * hands ExecuteImpl to the operation executor, which turns most exceptions into a Failure result.
 * ExecuteImpl sends a download command over the command bus, takes the first response entry that
 * has event data, and parses it with the calendar loader. It then builds a new EventDataset from
 * the parsed events, the server's ETag and URI, and the local dataset's folder id. An empty
 * response is an error, except for accounts whose address contains "@yahoo.", which yield a null
 * dataset.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.ProtocolCommands;
using OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Commands;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core.Sync.Services.CalDav
{
    internal class CalDavSyncDatasetFromServerCommandHandler : ICommandHandler<SyncDatasetFromServerProtocolCommand, CommandExecutionContext, SyncOperationResult<EventDataset>>
    {
        private readonly ILogger logger;
        private readonly IAccountEmailAddressService accountEmailAddressService;
        private readonly ISynchronizationOperationExecutor operationExecutor;
        private readonly ICalendarLoader calendarLoader;
        private readonly ICommandBus commandBus;
        private readonly IEventDatasetAdapterFactory eventDatasetAdapterFactory;

        public CalDavSyncDatasetFromServerCommandHandler(
            ILogger logger,
            IAccountEmailAddressService accountEmailAddressService,
            ISynchronizationOperationExecutor operationExecutor,
            ICalendarLoader calendarLoader,
            ICommandBus commandBus,
            IEventDatasetAdapterFactory eventDatasetAdapterFactory)
        {
            this.logger = logger;
            this.accountEmailAddressService = accountEmailAddressService;
            this.operationExecutor = operationExecutor;
            this.calendarLoader = calendarLoader;
            this.commandBus = commandBus;
            this.eventDatasetAdapterFactory = eventDatasetAdapterFactory;
        }

        /// <summary>
        /// Runs only inside the operation executor, so the InvalidOperationExceptions thrown here
        /// are logged there and become a Failure result rather than reaching the caller.
        /// </summary>
        private async Task<EventDataset> ExecuteImpl(SyncDatasetFromServerProtocolCommand command, CommandExecutionContext context)
        {
            EventDataset dataset = command?.Dataset;

            var response = await this.commandBus.Execute<CalDavDownloadEventDataCommand, CommandExecutionContext, System.Collections.Generic.IEnumerable<CalendarEventData>>(
                new CalDavDownloadEventDataCommand(dataset, 5), context);

            // Response entries that are null or have null EventData are skipped; if none has data,
            // control goes to the empty-response branch.
            if (response.Any(d => d?.EventData != null))
            {
                // Only the first entry with data is used. For example, with responses [null,
                // {EventData = null}, {EventData = "BEGIN:VCALENDAR..."}], the third is parsed and
                // any later entries are ignored.
                var calendarEventData = response.First(d => d?.EventData != null);
                // Events is null when the loader returns null or a calendar without events; an
                // empty but non-null collection passes and yields an empty dataset.
                var events = this.calendarLoader.LoadCalendar(calendarEventData.EventData)?.Events;

                if (events == null)
                {
                    this.logger.Log(
                        LogType.Error,
                        "CalDavSyncDatasetFromServerCommandHandler: Sync from server failed for dataset for dataset " +
                        command?.Dataset?.FirstOrDefault()?.Summary + ", because no events were parsed from string: \"" +
                        calendarEventData?.EventData + "\"");

                    // The message embeds the raw event text, so the Failure logged by the executor
                    // shows exactly what could not be parsed.
                    throw new InvalidOperationException(
                        "CalDavSyncDatasetFromServerCommandHandler: Sync from server failed for dataset for dataset " +
                        command?.Dataset?.FirstOrDefault()?.Summary + ", because no events were parsed from string: \"" +
                        calendarEventData?.EventData + "\"");
                }

                // The result takes identity data (ETag, URI) from the server but keeps the folder
                // id of the local dataset it replaces.
                return this.eventDatasetAdapterFactory.CreateAdapter(events, calendarEventData.ETag, calendarEventData.Uri, dataset.FolderId);
            }
            else if (!this.accountEmailAddressService.GetCurrentAccountEmailAddress().Contains("@yahoo."))
            {
                this.logger.Log(
                    LogType.Error,
                    "CalDavSyncDatasetFromServerCommandHandler: Something went wrong. There's an empty response from the server for dataset " + dataset.UniqueIdentifier);

                throw new InvalidOperationException("CalDavSyncDatasetFromServerCommandHandler: Sync from server failed for dataset: " + dataset?.UniqueIdentifier);
            }

            // Reached only on the "@yahoo." path; the executor reports it as Success with Data set
            // to null, so callers must handle a null dataset.
            return null;
        }
        /// <summary>
        /// The argument checks throw directly, before any task exists; they are not converted into
        /// a Failure result.
        /// </summary>
        public Task<SyncOperationResult<EventDataset>> Execute(SyncDatasetFromServerProtocolCommand command, CommandExecutionContext context)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (command.Dataset == null)
            {
                throw new ArgumentNullException(nameof(command.Dataset));
            }

            this.logger.Log(LogType.Info, $"CalDavSyncDatasetFromServerCommandHandler: Executed for dataset {command?.Dataset?.FirstOrDefault()?.Summary} with UID {command?.Dataset?.FirstOrDefault()?.UniqueIdentifier}");

            // The task is returned without being awaited, so the "Completed" message below is
            // written once the operation has started, possibly before the download finishes.
            var syncTask = this.operationExecutor.ExecuteAsync(() => ExecuteImpl(command, context));

            this.logger.Log(LogType.Info, $"CalDavSyncDatasetFromServerCommandHandler: Completed synchronization for dataset {command?.Dataset?.FirstOrDefault()?.Summary} with UID {command?.Dataset?.FirstOrDefault()?.UniqueIdentifier}");

            return syncTask;
        }
    }
}
