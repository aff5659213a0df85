/*
 * Finds the occurrences of a recurring series that were deleted locally but are not yet deleted in
 * the server's copy of the event. It reads the local root's deleted-occurrence values and does the
 * same for the server events. To do that, it converts the server events into a dataset through the
 * adapter factory. It then returns the local values that are missing from the server's list, as a
 * completed task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Ical.Net.Collections;
using Ical.Net.CalendarComponents;
using OfficeSuite.Framework;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Calendar.Core.Sync.Commands.Events;
using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.Events.Internal
{
	internal class GetClientRemovedOccurrencesCommandHandler
		: ICommandHandler<GetClientRemovedOccurrencesCommand, CommandExecutionContext, List<long>>
	{
		private readonly ILogger logger;
		private readonly IEventDatasetAdapterFactory eventDatasetAdapterFactory;

		public GetClientRemovedOccurrencesCommandHandler(ILogger logger, IEventDatasetAdapterFactory eventDatasetAdapterFactory)
		{
			this.logger = logger;
			this.eventDatasetAdapterFactory = eventDatasetAdapterFactory;
		}

		public Task<List<long>> Execute(
			GetClientRemovedOccurrencesCommand command,
			CommandExecutionContext context)
		{
			// A null command leaves both values null and is reported as a null calendar.
			var dataset = command?.Dataset;
			var calendar = command?.Calendar;

            if (calendar == null)
            {
                throw new ArgumentNullException(nameof(calendar));
            }

            if (dataset == null)
            {
                throw new ArgumentNullException(nameof(dataset));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            this.logger.Log(LogType.Log, $"{nameof(GetClientRemovedOccurrencesCommandHandler)}: Executed for dataset {dataset?.FirstOrDefault()?.Summary} with UID {dataset?.FirstOrDefault()?.UniqueIdentifier}");

            List<long> removedOccurrences = null;
            // If either side lacks a series root there is no series to compare, so the result is
            // an empty list rather than null.
            if (!dataset.HasRoot || !calendar.HasRoot())
            {
                removedOccurrences = new List<long>();
            }
            else
            {
                var seriesOccurrences = dataset.Root.DeletedOcurrences;
                // The adapter is given only the server events, with both other arguments null. Its
                // root exposes the server's deleted occurrences in the same form as the local
                // list.
                var masterEvent = this.eventDatasetAdapterFactory.CreateAdapter(calendar.Events, null, null);
                var filteredOccurrences = masterEvent.Root.DeletedOcurrences;

                // Except is a set difference that also removes duplicates. For example, local {10,
                // 20, 20, 30} against server {20} gives {10, 30}, in the order the values first
                // appear locally.
                removedOccurrences = seriesOccurrences
                    .Except(filteredOccurrences)
                    .ToList();
            }

            this.logger.Log(LogType.Log, $"{nameof(GetClientRemovedOccurrencesCommandHandler)}: Removed occurrences: " 
                + $"{string.Join(",", removedOccurrences)}" 
                + $" for dataset {dataset?.FirstOrDefault()?.Summary} with UID {dataset?.FirstOrDefault()?.UniqueIdentifier}");

            this.logger.Log(LogType.Log, $"{nameof(GetClientRemovedOccurrencesCommandHandler)}: Completed synchronization for dataset {dataset?.FirstOrDefault()?.Summary} with UID {dataset?.FirstOrDefault()?.UniqueIdentifier}");

			return Task.FromResult(removedOccurrences);
		}
	}
}
