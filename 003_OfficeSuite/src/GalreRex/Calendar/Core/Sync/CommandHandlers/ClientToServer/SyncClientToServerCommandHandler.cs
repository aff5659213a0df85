/*
 * Pushes local calendar changes to the server in two passes: first one calendar sync command per
 * calendar, read-only calendar or tasks folder, then one event sync command per dataset of locally
 * changed events. Both passes send their commands through the command bus with the same execution
 * context. Each pass publishes a syncing state before its work and Idle after it. A failing folder
 * or dataset is logged and skipped, while cancellation and interrupted connections propagate out
 * of the pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Base;
using OfficeSuite.Calendar.Core.Sync.Commands.Calendars;
using OfficeSuite.Calendar.Core.Enums;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.Sync.Commands.Events;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.ClientToServer;

internal class SyncClientToServerCommandHandler : CalDavCommandHandler<SyncClientToServerCommand>
{
	public SyncClientToServerCommandHandler(IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver, IHttpRequestExecutor requestExecutor, IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory, ILogger logger, ICalendarAddressService addressService, IAccountSettingsService accountSettingsService, IObserver<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObserver, ICommandBus commandBus, IServerDatasetService datasetService, IDatasetProvider datasetProvider) : base(stateChangedObserver, requestExecutor, accountDbContextFactory, logger, addressService, accountSettingsService, calendarOperationSuccessfullyExecutedObserver, datasetService, datasetProvider)
	{
		CommandBus = commandBus;
	}

	protected ICommandBus CommandBus { get; }

	public override async Task Execute(SyncClientToServerCommand command, CommandExecutionContext context)
	{
		// The passes run one after another; an exception rethrown by the calendar pass means the
		// event pass never starts.
		await SyncCalendars(command, context);
		await SyncEvents(command, context);
	}

	private async Task SyncCalendars(SyncClientToServerCommand command, CommandExecutionContext context)
	{
		StateChanged.OnNext(new CalendarOperationStateChangedEventArgs
		{
			State = CalendarOperationState.SyncingCalendars
		});
		List<Folder> folders;
		using (var accountDbContext = ContextFactory.Create())
		{
			// A folder carrying several of these flags still appears once, because the filter is a
			// single Where over the folder rows.
			folders = accountDbContext.Folders.Where(f => f.FolderFlags.HasFlag(Organizer.Common.Enums.FolderFlags.IsCalendar) || f.FolderFlags.HasFlag(Organizer.Common.Enums.FolderFlags.IsCalendarReadOnly) || f.FolderFlags.HasFlag(Organizer.Common.Enums.FolderFlags.IsTasks)).ToList();
		}

		foreach (var folder in folders)
		{
			try
			{
				await CommandBus.Execute(new SyncCalendarCommand(folder.Id, folder.FolderFlags), context);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (ConnectionInterruptedException)
			{
				throw;
			}
			catch (Exception exception)
			{
				Logger.LogException(exception);
			}
		}

		StateChanged.OnNext(new CalendarOperationStateChangedEventArgs
		{
			State = CalendarOperationState.Idle
		});
	}

	private async Task SyncEvents(SyncClientToServerCommand command, CommandExecutionContext context)
	{
		// The event pass publishes the same SyncingCalendars state value as the calendar pass.
		StateChanged.OnNext(new CalendarOperationStateChangedEventArgs
		{
			State = CalendarOperationState.SyncingCalendars
		});
		List<int> newFolderIds = new List<int>();
		List<CalendarEventLight> events;
		using (var accountDbContext = ContextFactory.Create())
		{
			// Event ids with a pending attendee or reminder change are loaded into memory first,
			// so the event query below can test them with Contains.
			var notSyncedAttendeeEventIds = accountDbContext.Attendees.Where(a => a.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Created) || a.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Updated) || a.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Deleted)).Select(a => a.EventId).ToList();
			var notSyncedReminderEventIds = accountDbContext.Reminders.Where(a => a.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Created) || a.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Updated) || a.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Deleted)).Select(a => a.EventId).ToList();
			// An event is selected if its own flag marks a pending change or if any of its
			// attendees or reminders has one, even when the event's own flag is clear.
			events = accountDbContext.EventsLight.Where(e => e.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Created) || e.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Updated) || e.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Deleted) || e.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.DetailsChanged) || notSyncedAttendeeEventIds.Contains(e.Id) || notSyncedReminderEventIds.Contains(e.Id)).ToList();

			// With no changed events the folder query is skipped and newFolderIds stays empty, so
			// nothing is filtered out below.
			if (events.Count > 0)
			{
				var notSyncedEventFolderIds = events.Select(e => e.FolderId).Distinct().ToList();

				// Folders among these still flagged New count as new here, and their
				// events are held back from this pass.
				newFolderIds = accountDbContext.Folders.Where(f => f.FolderFlags.HasFlag(Organizer.Common.Enums.FolderFlags.New) && notSyncedEventFolderIds.Contains(f.Id)).Select(f => f.Id).ToList();
			}

		}

		events = events.Where(e => !newFolderIds.Contains(e.FolderId)).ToList();

		// Events without a unique identifier are dropped, and duplicates collapse so each
		// identifier is requested once.
		var uids = events.Select(e => e.UniqueIdentifier).Where(e => e != null).Distinct().ToList();

		var datasets = DatasetProvider.GetByUniqueIdentifiers(uids);

		foreach (var dataset in datasets)
		{
			try
			{

				// Moved is cleared before comparing, so members differing only by Moved agree:
				// Updated|Moved and Updated both become Updated.
				var syncFlags = dataset.Select(e => GetNewSyncFlags(e.SyncFlag, Organizer.Common.Enums.SyncFlag.Moved)).Distinct();

				// If members still disagree, for example Created and Deleted, the dataset is sent
				// as Updated.
				var syncFlag = syncFlags.Count() == 1 ? syncFlags.First() : Organizer.Common.Enums.SyncFlag.Updated;

				// A flag with none of Created, Deleted or Updated, such as DetailsChanged alone or
				// no flag for an event picked up through its attendees, is also sent as Updated.
				if (!syncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Created) && !syncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Deleted) && !syncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Updated))
				{
					syncFlag = Organizer.Common.Enums.SyncFlag.Updated;
				}

				await CommandBus.Execute(new SyncEventCommand(dataset.UniqueIdentifier, syncFlag), context);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (ConnectionInterruptedException)
			{
				throw;
			}
			catch (Exception exception)
			{
				Logger.LogException(exception);
			}
		}

		StateChanged.OnNext(new CalendarOperationStateChangedEventArgs
		{
			State = CalendarOperationState.Idle
		});
	}

	/// <summary>
	/// Clears the given bits with an integer mask and leaves all others as they were: Updated|Moved
	/// with Moved cleared gives Updated, and clearing a bit that is not set changes nothing.
	/// </summary>
	internal static SyncFlag GetNewSyncFlags(SyncFlag oldSyncFlags, SyncFlag flagsToClear)
	{
		var oldSyncFlag = (int)oldSyncFlags;
		var newSyncFlag = oldSyncFlag & ~(int)flagsToClear;
		return (SyncFlag)newSyncFlag;
	}
}
