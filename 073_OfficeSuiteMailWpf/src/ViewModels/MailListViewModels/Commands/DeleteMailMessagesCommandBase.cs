using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public abstract class DeleteMailMessagesCommandBase : MailListCommandBase
	{
		private readonly IAccountItemCollection<MailMessageSummaryViewModel> mailMessages;
		protected readonly IApplication application;

		public DeleteMailMessagesCommandBase(IAccountItemCollection<MailMessageSummaryViewModel> mailMessages, SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo, IApplication application, ILogger logger)
			: base(logger, messagesSelectionInfo)
		{
			this.mailMessages = mailMessages;
			this.application = application;
		}

		protected override bool CanExecute(object parameter)
		{
			return SelectionInfo.HasSelectedMailMessages || parameter is MailMessageSummaryViewModel;
		}

		/// <summary>
		/// Deletes (moves to trash folder) all mail messages.
		/// </summary>
		protected void DeleteAllMailMessages(Account account, IEnumerable<MailMessageSummaryViewModel> messages, bool permanentDelete)
		{
			if (application.GetAccount<Mail.Core.IMailAccount>(account) is { } mailAccount)
			{
				foreach (var messageByFolder in messages.GroupBy(m => m.FolderId))
				{
					// perform delete operation asynchronously
					if (mailAccount.Folders.GetFolder(messageByFolder.Key) is { } folder)
					{
						var moveToTrashFolder = !folder.IsTrash && !permanentDelete;
						var messageIds = new List<int>();
						foreach (var message in messageByFolder)
						{
							mailMessages.Remove(message.Account, message.Id);
							messageIds.Add(message.Id);
						}

						// purposely async
						DeleteFolderMessagesAsync(mailAccount, folder, messageIds, moveToTrashFolder).Forget(logger);
					}
				}
			}
		}

		protected async Task DeleteFolderMessagesAsync(Core.IMailAccount mailAccount, Folder sourceFolder, IEnumerable<int> messageIds, bool moveToTrash)
		{
			logger.Log(
				LogType.Info,
				$"{GetType()}.DeleteMailMessages sourceFolder={sourceFolder.Name}, messageCount={messageIds.Count()}, moveToTrash={moveToTrash}");

			Folder trashFolder = null;
			if (moveToTrash)
			{
				await Task.Run(() =>
				{
					trashFolder = mailAccount.Folders.GetFolder(SpecialFolder.Trash);
					if (trashFolder != null)
					{
						mailAccount.MoveMessagesTo(sourceFolder.Id, trashFolder.Id, messageIds);
					}
				});
			}
			else
			{
				mailAccount.MailMessages.MarkMessagesAsDeleted(messageIds, sourceFolder.Id);
			}

			// execute queue & sync: these operations need to be awaited (so errors can be caught) and need to be parallelized (for performance)
			var tasks = new List<Task>();
			tasks.Add(mailAccount.ExecuteCommandsQueueAsync(Organizer.Core.Enums.ExecutionPriority.HighUI));
			tasks.Add(mailAccount.SyncFolderClientToServerAsync(sourceFolder.Id, Organizer.Core.Enums.ExecutionPriority.HighUI));

			if (trashFolder != null)
			{
				tasks.Add(mailAccount.SyncFolderClientToServerAsync(trashFolder.Id, Organizer.Core.Enums.ExecutionPriority.HighUI));
			}

			await Task.WhenAll(tasks);
		}
	}
}
