/*
 * Runs calendar sync commands against Exchange and decides when to queue them. Streaming
 * notifications cover only current-principal folders that have a remote id. Content changes there
 * queue a folder sync, hierarchy changes queue a tree sync, and a new subscription queues a sync
 * of each remote, non-root, non-local folder. Folders not of the current principal are synced on
 * any unmapped-folder notification, and by a poll that runs when work arrives or 300 seconds have
 * passed. Queued commands are started without being awaited.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Spooling;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Notifications;
using OfficeSuite.Framework;
using QuareFen.Telemetry;

namespace OfficeSuite.Organizer.Exchange.Calendar.Dispatching
{
	internal class ExchangeCalendarSpooler : ExchangeSpooler<ExchangeCommandExecutionContext>, ICalendarSpooler
	{
		private readonly ICalendarAccountDbContext dbContext;

		public event EventHandler<EventSynchronizationCompletedEventArgs> EventSynchronizationCompleted;

		public event EventHandler<CancelInvitationEventArgs> CancelInvitationCreated;

		public event EventHandler<RequestInvitationEventArgs> RequestInvitationCreated;

		public event EventHandler<UpdateInvitationEventArgs> UpdateInvitationCreated;

		private DateTime lastCheckForNotifications = DateTime.MinValue;

		public ExchangeCalendarSpooler(ILogger logger, ITelemetry telemetry, ICommandBus commandBus,
			IThreadExecutionContext threadExecutionContext, Func<ExchangeService> exchangeServiceFactory,
			ICalendarAccountDbContext dbContext, IStreamingNotifications streamingNotifications) : base(logger, telemetry, commandBus,
			threadExecutionContext, exchangeServiceFactory, streamingNotifications)
		{
			this.dbContext = dbContext;

			streamingNotifications.UnmappedFolderNotificationsReceived += StreamingNotifications_UnmappedFolderNotificationsReceived;
		}

		private void StreamingNotifications_UnmappedFolderNotificationsReceived(object sender, IEnumerable<NotificationEvent> e)
		{
			// The events themselves are not inspected: every folder with IsCurrentPrincipal false
			// gets a background sync.
			var folders = dbContext.Folders.AsEnumerable().Where(x => !x.IsCurrentPrincipal).ToList();
			
			foreach (var folder in folders)
			{
				ExecuteCommandAsync(new SyncFolderServerToClientCommand(folder.Id), ExecutionPriority.Background).Forget(logger);
			}
		}

		/// <summary>
		/// These sync and free/busy commands show as syncing data, and any command not listed here
		/// as working.
		/// </summary>
		protected override OperationStatus GetOperationStatus(Core.Sync.Commands.ICommand command) => command switch
		{
			SyncFolderServerToClientCommand => OperationStatus.SyncingData,
			SyncFolderTreeCommand => OperationStatus.SyncingData,
			QueryFreeBusyCommand => OperationStatus.SyncingData,
			SyncClientToServerCommand => OperationStatus.SyncingData,
			_ => OperationStatus.Working,
		};

		protected override void OnFoldersContentChanged(IEnumerable<string> foldersUniqueIds)
		{
			// Remote ids are looked up through the RemoteId column, and each local id returned
			// gets a background sync.
			var folderIds = dbContext.Folders.FindIdsWhereIn(FolderColumn.RemoteId, foldersUniqueIds.ToArray());

			foreach (var folderId in folderIds)
			{
				ExecuteCommandAsync(new SyncFolderServerToClientCommand(folderId), ExecutionPriority.Background).Forget(logger);
			}
		}

		protected override void OnFoldersHierarchyChanged()
		{
			ExecuteCommandAsync(new SyncFolderTreeCommand(), ExecutionPriority.Background).Forget(logger);
		}

		protected override void OnSubscriptionCreated()
		{
			// Root folders, local-only folders and folders without a remote id are skipped, so a
			// root plus three remote folders queues three syncs.
			var folderIds = dbContext.Folders.AsEnumerable().Where(f =>
							!string.IsNullOrEmpty(f.RemoteId) && !f.IsRoot && !f.Local).Select(f => f.Id)
							.ToArray();
			foreach (var folderId in folderIds)
			{
				ExecuteCommandAsync(new SyncFolderServerToClientCommand(folderId), ExecutionPriority.Background).Forget(logger);
			}
		}

		protected override IEnumerable<FolderId> GetFoldersForNotificationsSubscribe()
		{
			// Only current-principal folders are subscribed; the rest are reached by the poll in
			// SleepUntilWorkIsAvailableAsync.
			return dbContext.Folders.AsEnumerable().Where(f =>
							!string.IsNullOrEmpty(f.RemoteId) && f.IsCurrentPrincipal)
							.Select(x => new FolderId(x.RemoteId)).ToArray();
		}

		protected override async Task<bool> SleepUntilWorkIsAvailableAsync(TimeSpan timeSpan, CancellationToken shutdownCancellationToken)
		{
			// The base sleep is capped so that the poll falls due 300 s after the last one: with
			// 120 s elapsed it waits at most 180 s. The first call starts from MinValue, so it
			// skips the sleep and returns true.
			var timeSinceLastCheck = DateTime.UtcNow - lastCheckForNotifications;
			var notificationCheckTimeSpan = TimeSpan.FromSeconds(300 - Math.Min(300, timeSinceLastCheck.TotalSeconds));
			var needNotificationCheck = timeSinceLastCheck.TotalSeconds > 300;

			var hasWork = needNotificationCheck ||
				await base.SleepUntilWorkIsAvailableAsync(notificationCheckTimeSpan, shutdownCancellationToken);

			// The poll runs whenever hasWork is true, whether from the 300-second rule or from the
			// base reporting work, but only while online and not shutting down.
			if (hasWork && !shutdownCancellationToken.IsCancellationRequested &&
				NetworkStatus == NetworkStatus.Online)
			{
				try
				{
					var folders = dbContext.Folders.AsEnumerable().Where(f =>
							!string.IsNullOrEmpty(f.RemoteId) && !f.IsCurrentPrincipal)
							.ToArray();
					if (folders.Length > 0)
					{
						foreach (var folder in folders)
						{
							ExecuteCommandAsync(new SyncFolderServerToClientCommand(folder.Id), ExecutionPriority.Immediate,
								shutdownCancellationToken).Forget(logger);
						}
					}
					// This is set only after queuing, so while offline each later call still finds
					// more than 300 s elapsed and returns true without sleeping.
					lastCheckForNotifications = DateTime.UtcNow;
				}
				catch (OperationCanceledException)
				{
					// Ignored
				}
				catch (Exception ex)
				{
					logger.LogError(ex);
				}
			}
			return hasWork;
		}

		/// <summary>
		/// Each context wraps the base ExchangeService with a worker limit of 1; the field's
		/// initializer has already run before any method is called.
		/// </summary>
		protected override ExchangeCommandExecutionContext GetContext() =>
			new(ExchangeService, maxNumberOfParallelWorkers);

		private int maxNumberOfParallelWorkers = 1;

		protected override void OnCommandExecuted(Core.Sync.Commands.ICommand command,
			ExchangeCommandExecutionContext context)
		{
			base.OnCommandExecuted(command, context);

			// After the base handler runs, a folder sync raises completion with its folder id and
			// the context's old last-sync date.
			if (command is SyncFolderServerToClientCommand syncFolderServerToClientCommand)
				RaiseFolderSynchronizationCompleted(syncFolderServerToClientCommand.FolderId, context.FolderOldLastSyncDateUtc);
		}

		bool ICalendarSpooler.IsCommandPending<TCommand>(TCommand command) => base.IsCommandPending(command);
	}
}
