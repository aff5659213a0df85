/*
 * Removes selected mail messages from the visible list and then deletes them in storage, one
 * source folder at a time. A derived command passes an account and its items to
 * DeleteMailMessagesAsync. That method looks up each message's folder, drops the item from the
 * list source and hands the ids to DeleteFolderMessagesAsync. DeleteFolderMessagesAsync either
 * moves the ids to the account's trash folder or marks them deleted. It then runs the account's
 * command queue and client-to-server sync together, so their errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.DataVirtualization;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public abstract class DeleteMailMessagesCommandBase : MailListCommandBase
	{
		private readonly IMailMessageSource mailMessages;
		protected readonly IApplication application;

		public DeleteMailMessagesCommandBase(IMailMessageSource mailMessages, VirtualItemSelection messagesSelectionInfo, IApplication application, ILogger logger)
			: base(logger, messagesSelectionInfo)
		{
			this.mailMessages = mailMessages;
			this.application = application;
		}

		protected override bool CanExecute(object parameter)
		{
			// Enabled when something is selected, or when the command is invoked on a single list
			// item passed as the parameter.
			return Selection.HasSelectedItems || parameter is VirtualItem;
		}

		/// <summary>
		/// Deletes (moves to trash folder) all mail messages.
		/// </summary>
		protected async Task DeleteMailMessagesAsync(Account account, IEnumerable<VirtualItem> messages, bool permanentDelete, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			if (application.GetAccount<Mail.Core.IMailAccount>(account) is { } mailAccount)
			{
				// Keyed by storage id so each summary returned below can find its list item;
				// ToDictionary throws if two items share an id. Items with no returned summary, or
				// whose folder is not found, stay in the list untouched.
				var items = messages.ToDictionary(m => (ulong)m.ListItemId.Id);
				foreach (var messageByFolder in mailAccount.MailMessages.GetMailMessageSummariesLight(items.Keys).GroupBy(m => m.FolderId))
				{
					if (mailAccount.Folders.GetFolder(messageByFolder.Key) is { } folder)
					{
						// Messages already in the trash are not moved again but marked deleted, as
						// are all messages when permanentDelete is set. For example, two Inbox
						// messages and one trash message with permanentDelete false give one move
						// of two ids and one mark of one id.
						var moveToTrashFolder = !folder.IsTrash() && !permanentDelete;
						var messageIds = new List<ulong>();
						foreach (var message in messageByFolder)
						{
							mailMessages.Remove(items[message.Id]);
							messageIds.Add(message.Id);
						}

						// The total grows per folder group, so the reported total rises as each
						// group is reached rather than being known up front.
						progressReportObserver?.IncreaseTotal(messageIds.Count);
						await DeleteFolderMessagesAsync(mailAccount, folder, messageIds, moveToTrashFolder, cancellationToken);
						progressReportObserver?.IncreaseProgress(messageIds.Count);
					}
				}
			}
		}

		protected async Task DeleteFolderMessagesAsync(Mail.Core.IMailAccount mailAccount, Folder sourceFolder, IEnumerable<ulong> messageIds, bool moveToTrash, CancellationToken cancellationToken)
		{
			logger.Log(
				LogType.Info,
				$"{GetType()}.DeleteMailMessages sourceFolder={sourceFolder.Name}, messageCount={messageIds.Count()}, moveToTrash={moveToTrash}");

			Folder trashFolder = null;
			if (moveToTrash)
			{
				// The trash folder lookup and the move run off the calling thread; trashFolder is
				// read only after this await, when the lambda has finished.
				await Task.Run(() =>
				{
					trashFolder = mailAccount.Folders.TrashFolder;
					if (trashFolder != null)
					{
						mailAccount.MailMessages.MoveMessagesTo(sourceFolder.Id, trashFolder.Id, messageIds);
					}
				});
				if (trashFolder == null)
				{
					// Without a trash folder the messages are marked deleted in place instead of
					// being moved.
					mailAccount.MailMessages.MarkMessagesAsDeleted(messageIds, sourceFolder.Id);
				}
			}
			else
			{
				mailAccount.MailMessages.MarkMessagesAsDeleted(messageIds, sourceFolder.Id);
			}

			// execute queue & sync: these operations need to be awaited (so errors can be caught) and need to be parallelized (for performance)
			var tasks = new List<Task>();
			tasks.Add(mailAccount.ExecuteCommandsQueueAsync(Organizer.Core.Enums.ExecutionPriority.HighUI, cancellationToken));
			tasks.Add(mailAccount.SyncFolderClientToServerAsync(sourceFolder.Id, Organizer.Core.Enums.ExecutionPriority.HighUI, cancellationToken));

			// The trash folder is synced only when messages were actually moved into it.
			if (trashFolder != null)
			{
				tasks.Add(mailAccount.SyncFolderClientToServerAsync(trashFolder.Id, Organizer.Core.Enums.ExecutionPriority.HighUI, cancellationToken));
			}

			await Task.WhenAll(tasks);
		}
	}
}
