using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Mail.Wpf.Controls.TreeView
{
    /// <summary>
    /// A mail folder in the tree. Its operations work on the account's folder and message stores
    /// and then run the account's command queue, which takes the changes to the server.
    /// </summary>
    public class MailFolderViewModel : MailAccountItemViewModel
    {
        private const MailFolderAttributes SpecialFolders = MailFolderAttributes.Inbox | MailFolderAttributes.Sent |
            MailFolderAttributes.Drafts | MailFolderAttributes.Trash | MailFolderAttributes.Junk | MailFolderAttributes.Archive;

        private readonly Func<IMailAccount, Folder, MailFolderViewModel> mailFolderViewModelFactory;
        private ulong unreadMessagesCount;

        public MailFolderViewModel(ILogger logger, IMailApplication application, IMailAccount mailAccount,
            IObserver<TreeEventArgs> treeObserver, Folder folder,
            Func<IMailAccount, Folder, MailFolderViewModel> mailFolderViewModelFactory)
            : base(logger, application, mailAccount, treeObserver, folder)
        {
            this.mailFolderViewModelFactory = mailFolderViewModelFactory;
            Name = folder.Name;
            IsLocal = folder.Local;
            IsPlaceholder = folder.IsNamespace || folder.FolderAttributes.HasFlag(MailFolderAttributes.NoSelect);
            unreadMessagesCount = folder.UnreadCount;
        }

        public override bool IsLocal { get; protected set; }

        public override bool IsEditable => !IsLocal && (FolderAttributes & SpecialFolders) == 0;

        public override bool IsDeletable => IsEditable;

        /// <summary>
        /// A folder that only holds other folders and can hold no messages.
        /// </summary>
        public bool IsPlaceholder { get; }

        public ulong UnreadMessagesCount
        {
            get => unreadMessagesCount;
            set => SetProperty(ref unreadMessagesCount, value);
        }

        public bool HasMessages => MailAccount.MailMessages.GetCount(Id) > 0;

        public Task Delete() => ChangeAndSync(() => MailAccount.Folders.MarkFolderAndDescendantFoldersAsDeleted(Id));

        public Task MoveToTrash() => ChangeAndSync(() => MailAccount.Folders.MoveFoldersToTrash(new[] { Id }));

        public Task MoveTo(ulong parentFolderId) => ChangeAndSync(() => MailAccount.Folders.MoveFolders(parentFolderId, new[] { Id }));

        /// <summary>
        /// Moves the folder's messages to the account's trash.
        /// </summary>
        public Task DeleteAllMailsAsync(IProgressReportObserver progressReportObserver, CancellationToken cancellationToken) =>
            ChangeAndSync(() =>
            {
                ulong[] messageIds = GetMessageIds();
                progressReportObserver?.IncreaseTotal(messageIds.Length);
                MailAccount.MailMessages.MoveMessagesTo(Id, MailAccount.Folders.TrashFolder.Id, messageIds);
                progressReportObserver?.IncreaseProgress(messageIds.Length);
            });

        /// <summary>
        /// Empties the folder for good: its messages and all its subfolders are deleted.
        /// </summary>
        public Task DeleteAllSubfoldersAndTheirContent(IProgressReportObserver progressReportObserver, CancellationToken cancellationToken) =>
            ChangeAndSync(() =>
            {
                ulong[] messageIds = GetMessageIds();
                progressReportObserver?.IncreaseTotal(messageIds.Length);
                MailAccount.MailMessages.MarkMessagesAsDeleted(messageIds, Id);
                MailAccount.Folders.MarkDescendantFoldersAsDeleted(Id);
                progressReportObserver?.IncreaseProgress(messageIds.Length);
            });

        public Task CopyMessagesInThisFolderAsync(ulong sourceFolderId, ulong[] messageIds, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken) =>
            Task.Run(() =>
            {
                progressReportObserver?.IncreaseTotal(messageIds.Length);
                MailAccount.MailMessages.CopyMessagesTo(sourceFolderId, Id, messageIds, true);
                progressReportObserver?.IncreaseProgress(messageIds.Length);
            }, cancellationToken);

        public Task MoveMessagesInThisFolderAsync(ulong sourceFolderId, ulong[] messageIds, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken) =>
            Task.Run(() =>
            {
                progressReportObserver?.IncreaseTotal(messageIds.Length);
                MailAccount.MailMessages.MoveMessagesTo(sourceFolderId, Id, messageIds);
                progressReportObserver?.IncreaseProgress(messageIds.Length);
            }, cancellationToken);

        protected override AccountItemViewModel CreateChild(ILogger logger, IApplication application, IAccount account, IFolder folder) =>
            mailFolderViewModelFactory(MailAccount, folder as Folder);

        private ulong[] GetMessageIds() =>
            MailAccount.MailMessages.GetMailMessageSummariesByFolderId(Id).Select(m => m.Id).ToArray();

        private async Task ChangeAndSync(Action change)
        {
            await Task.Run(change);
            await MailAccount.ExecuteCommandsQueueAsync();
        }
    }
}
