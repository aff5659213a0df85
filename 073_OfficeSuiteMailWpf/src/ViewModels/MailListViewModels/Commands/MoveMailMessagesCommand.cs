using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public abstract class MoveMailMessagesCommand : MailListCommandBase
    {
        private readonly IAccountItemCollection<MailMessageSummaryViewModel> messages;
        protected readonly IApplication application;

		public MoveMailMessagesCommand(
			IAccountItemCollection<MailMessageSummaryViewModel> messages,
            SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo,
            IApplication application,
            ILogger logger)
            : base(logger, messagesSelectionInfo)
        {
            this.messages = messages;
            this.application = application;
        }

        protected void MoveMailMessagesToJunk(Account account, IEnumerable<MailMessageSummaryViewModel> messages)
        {
            if (this.application.GetAccount<Core.IMailAccount>(account) is { } mailAccount)
            {
	            MoveMailMessagesTo(account, messages, mailAccount.Folders.GetFolder(SpecialFolder.Junk));
            }
        }

        protected void MoveMailMessagesFromJunkToInbox(Account account, IEnumerable<MailMessageSummaryViewModel> messages)
        {
            if (this.application.GetAccount<Core.IMailAccount>(account) is { } mailAccount)
            {
	            MoveMailMessagesTo(account, messages, mailAccount.Folders.GetFolder(SpecialFolder.Inbox), (f) => f.FolderAttributes.HasFlag(MailFolderAttributes.IncludedInInboxUngroupedFolders));
            }
        }

        protected void MoveMailMessagesToInbox(Account account, IEnumerable<MailMessageSummaryViewModel> messages)
        {
            if (this.application.GetAccount<Core.IMailAccount>(account) is { } mailAccount)
            {
	            MoveMailMessagesTo(account, messages, mailAccount.Folders.GetFolder(SpecialFolder.Inbox));
            }
        }

        protected void MoveMailMessagesToArchive(Account account, IEnumerable<MailMessageSummaryViewModel> messages)
        {
            if (this.application.GetAccount<Core.IMailAccount>(account) is { } mailAccount)
            {
	            MoveMailMessagesTo(account, messages, mailAccount.Folders.GetFolder(SpecialFolder.Archive));
            }
        }

        private void MoveMailMessagesTo(Account account, IEnumerable<MailMessageSummaryViewModel> messages, Folder destinationFolder)
        {
            MoveMailMessagesTo(account, messages, destinationFolder, _ => true);
        }

        private void MoveMailMessagesTo(Account account, IEnumerable<MailMessageSummaryViewModel> messages, Folder destinationFolder, Predicate<Folder> filter)
        {
            if (destinationFolder != null && this.application.GetAccount<Core.IMailAccount>(account) is { } mailAccount)
            {
                var messagesByFolder = messages.GroupBy(m => m.FolderId);
                foreach (var messageByFolder in messagesByFolder)
                {
                    if (mailAccount.Folders.GetFolder(messageByFolder.Key) is { } folder)
                    {
                        if (folder.IsOutbox ||
                            folder.Id == destinationFolder.Id ||
                            !filter(folder))
                        {
                            continue;
                        }

                        var messageIds = new List<int>();
                        foreach (var message in messageByFolder)
                        {
                            this.messages.Remove(message.Account, message.Id);
                            messageIds.Add(message.Id);
                        }

						// purposely async
						MoveMessagesToAsync(mailAccount, folder, destinationFolder, messageIds).Forget(logger);
                    }
                }
            }
        }

        private async Task MoveMessagesToAsync(
	        Core.IMailAccount mailAccount,
	        Folder sourceFolder,
	        Folder destinationFolder,
	        IEnumerable<int> messageIds)
        {
	        await Task.Run(() =>
	        {
		        mailAccount.MoveMessagesTo(sourceFolder.Id, destinationFolder.Id, messageIds);
	        });

			// execute queue: these operations need to be awaited (so errors can be caught)
			await mailAccount.ExecuteCommandsQueueAsync(Organizer.Core.Enums.ExecutionPriority.HighUI);
		}
    }
}
