/*
 * Before an event is sent, brings the sequence numbers of a local event dataset in line with the
 * server's copy of the calendar. It only changes the entities in memory and finishes
 * synchronously. When the series root is marked as rescheduled, only the root's sequence changes.
 * Otherwise each entity takes the sequence of its matching server component, and rescheduled
 * entities get one more.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ical.Net;
using OfficeSuite.Framework;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Calendar.Core.Sync.Commands.Events;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.Events.Internal
{
	internal class EnsureLatestSequenceCommandHandler
		: ICommandHandler<EnsureLatestSequenceCommand, CommandExecutionContext>
	{
		private readonly ILogger logger;

		public EnsureLatestSequenceCommandHandler(ILogger logger)
		{
			this.logger = logger;
		}

		public Task Execute(
			EnsureLatestSequenceCommand command,
			CommandExecutionContext context)
		{
			// A null command leaves both values null, so it is reported as a null calendar by the
			// first check.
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

            this.logger.Log(LogType.Log, $"{nameof(EnsureLatestSequenceCommandHandler)}: Executed for dataset {dataset?.FirstOrDefault()?.Summary} with UID {dataset?.FirstOrDefault()?.UniqueIdentifier}");
            // A rescheduled root takes precedence, and in that case the per-entity loop below does
            // not run at all.
            if (dataset.HasRoot && dataset.Root.SyncFlag.HasFlag(SyncFlag.RESCHEDULED))
            {
                this.logger.Log(LogType.Log, $"{nameof(EnsureLatestSequenceCommandHandler)}: Dataset {dataset?.UniqueIdentifier} has root with rescheduling changes. Current root sequence: {dataset?.Root?.ComponentSequence}");
                if (calendar.Events.Any())
                {
                    // The new root sequence is one above the highest sequence on the server. For
                    // example, server events with sequences 2 and 5 give the root 6, whatever the
                    // local value was.
                    dataset.Root.ComponentSequence = calendar.Events.Max(e => e.Sequence) + 1;
                }
                else
                {
                    this.logger.Log(LogType.Trace, $"{nameof(EnsureLatestSequenceCommandHandler)}: Dataset {dataset?.UniqueIdentifier} is not on the server! The dataset's root sequence will be incremented.");
                    // When the server has no events, the local root sequence is raised by one, for
                    // example from 3 to 4.
                    dataset.Root.ComponentSequence++;
                }

                this.logger.Log(LogType.Log, $"{nameof(EnsureLatestSequenceCommandHandler)}: Dataset {dataset?.UniqueIdentifier} has root with NEW sequence {dataset?.Root?.ComponentSequence}");
            }
            else
            {
                foreach (var calendarEntity in dataset)
                {
                    // Matches a server component by recurrence id. When several components share
                    // an id, the first one wins.
                    var correspondingComponent = calendar?.Events.Where(e => e.GetRecurrenceId() == calendarEntity.RecurrenceId).FirstOrDefault();
                    this.logger.Log(LogType.Log, $"{nameof(EnsureLatestSequenceCommandHandler)}: Event {dataset?.Root?.ComponentSequence} with RecurrenceId: {calendarEntity.RecurrenceId} has sequence {calendarEntity.ComponentSequence}");
                    if (correspondingComponent != null)
                    {
                        calendarEntity.ComponentSequence = correspondingComponent.Sequence;
                    }
                    else if (dataset.HasRoot)
                    {
                        // With no server match, the entity copies the root's current sequence.
                        // With no match and no root, its sequence stays as it is.
                        calendarEntity.ComponentSequence = dataset.Root.ComponentSequence;
                    }

                    if (calendarEntity.SyncFlag.HasFlag(SyncFlag.RESCHEDULED))
                    {
                        // Adds one after aligning, so a rescheduled entity whose server sequence
                        // is 4 ends at 5.
                        calendarEntity.ComponentSequence++;
                    }
                    this.logger.Log(LogType.Log, $"{nameof(EnsureLatestSequenceCommandHandler)}: Event {dataset?.Root?.ComponentSequence} with RecurrenceId: {calendarEntity.RecurrenceId} has NEW sequence {calendarEntity.ComponentSequence}");
                }
            }

            this.logger.Log(LogType.Log, $"{nameof(EnsureLatestSequenceCommandHandler)}: Completed synchronization for dataset {dataset?.FirstOrDefault()?.Summary} with UID {dataset?.FirstOrDefault()?.UniqueIdentifier}");

			return Task.CompletedTask;
		}
	}
}
