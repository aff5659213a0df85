/*
 * Base for commands that move messages between folders of one account. Each helper resolves the
 * account, picks a destination folder (junk, inbox or archive) and a predicate on the source
 * folder, then calls MoveMailMessagesTo. That method fetches the messages' summaries, groups them
 * by source folder and removes the list items of each eligible group from the list source. It then
 * calls MoveMessagesToAsync, which moves the ids in storage off the calling thread and awaits the
 * account's command queue so its errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.DataVirtualization;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public abstract class MoveMailMessagesCommand : MailListCommandBase
    {
        private readonly IMailMessageSource messages;
        protected readonly IApplication application;

		public MoveMailMessagesCommand(
			IMailMessageSource messages,
            VirtualItemSelection messagesSelectionInfo,
            IApplication application,
            ILogger logger)
            : base(logger, messagesSelectionInfo)
        {
            this.messages = messages;
            this.application = application;
        }

        protected Task MoveMailMessagesToJunk(Account account, IEnumerable<VirtualItem> messages, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
        {
            // An account that cannot be resolved yields an already completed task, and nothing
            // moves.
            return this.application.GetAccount<Mail.Core.IMailAccount>(account) is { } mailAccount
                ? MoveMailMessagesTo(account, messages, mailAccount.Folders.JunkFolder, _ => true, progressReportObserver, cancellationToken)
                : Task.CompletedTask;
        }

        /// <summary>
        /// The filter admits only messages whose current folder carries the Junk attribute;
        /// messages from other folders stay where they are.
        /// </summary>
        protected Task MoveMailMessagesFromJunkToInbox(Account account, IEnumerable<VirtualItem> messages, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
        {
            return this.application.GetAccount<Mail.Core.IMailAccount>(account) is { } mailAccount
                ? MoveMailMessagesTo(account, messages, mailAccount.Folders.InboxFolder, (f) => f.FolderAttributes.HasFlag(MailFolderAttributes.Junk), progressReportObserver, cancellationToken)
                : Task.CompletedTask;
        }

        protected Task MoveMailMessagesToInbox(Account account, IEnumerable<VirtualItem> messages, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
        {
            return this.application.GetAccount<Mail.Core.IMailAccount>(account) is { } mailAccount
                ? MoveMailMessagesTo(account, messages, mailAccount.Folders.InboxFolder, _ => true, progressReportObserver, cancellationToken)
                : Task.CompletedTask;
        }

        protected Task MoveMailMessagesToArchive(Account account, IEnumerable<VirtualItem> messages, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
        {
            return this.application.GetAccount<Mail.Core.IMailAccount>(account) is { } mailAccount
                ? MoveMailMessagesTo(account, messages, mailAccount.Folders.ArchiveFolder, _ => true, progressReportObserver, cancellationToken)
                : Task.CompletedTask;
        }

        private async Task MoveMailMessagesTo(Account account, IEnumerable<VirtualItem> messages, Folder destinationFolder, Predicate<Folder> filter, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
        {
            // A missing destination, such as an account with no archive folder, ends the call with
            // nothing removed or moved.
            if (destinationFolder != null && this.application.GetAccount<Mail.Core.IMailAccount>(account) is { } mailAccount)
            {
                // Keyed by storage id so each returned summary finds its list item; duplicate ids
                // make ToDictionary throw.
                var items = messages.ToDictionary(m => (ulong)m.ListItemId.Id);
                var messagesByFolder = mailAccount.MailMessages.GetMailMessageSummariesLight(items.Keys).GroupBy(m => m.FolderId);
                foreach (var messageByFolder in messagesByFolder)
                {
                    if (mailAccount.Folders.GetFolder(messageByFolder.Key) is { } folder)
                    {
                        // A group is skipped and its items left in the list when its folder is an
                        // outbox, is already the destination, or fails the filter. For example,
                        // moving one Junk message and one Sent message to Inbox with the Junk
                        // filter moves only the Junk one.
                        if (folder.IsOutbox() ||
                            folder.Id == destinationFolder.Id ||
                            !filter(folder))
                        {
                            continue;
                        }

                        var messageIds = new List<ulong>();
                        foreach (var message in messageByFolder)
                        {
                            // List items are removed before the storage move, so they leave the
                            // view even while the move is still pending.
                            this.messages.Remove(items[message.Id]);
                            messageIds.Add(message.Id);
                        }

                        // The total is raised per folder group, and progress advances only after
                        // that group's move and queue run complete.
                        progressReportObserver?.IncreaseTotal(messageIds.Count);
                        await MoveMessagesToAsync(mailAccount, folder, destinationFolder, messageIds, cancellationToken);
                        progressReportObserver?.IncreaseProgress(messageIds.Count);
                    }
                }
            }
        }

        private async Task MoveMessagesToAsync(
	        Mail.Core.IMailAccount mailAccount,
	        Folder sourceFolder,
	        Folder destinationFolder,
	        IEnumerable<ulong> messageIds,
	        CancellationToken cancellationToken)
        {
	        // The storage move runs on the thread pool. Afterwards only the command queue is run;
	        // no folder sync is started here.
	        await Task.Run(() =>
	        {
		        mailAccount.MailMessages.MoveMessagesTo(sourceFolder.Id, destinationFolder.Id, messageIds);
	        });

			// execute queue: these operations need to be awaited (so errors can be caught)
			await mailAccount.ExecuteCommandsQueueAsync(Organizer.Core.Enums.ExecutionPriority.HighUI, cancellationToken);
		}
    }
}
