using System;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Mail.Wpf.Controls.TreeView
{
    /// <summary>
    /// An item of the mail folder tree: an account's root or one of its mail folders. The special
    /// folders are told apart by the folder's attributes.
    /// </summary>
    public abstract class MailAccountItemViewModel : AccountItemViewModel
    {
        private bool isHighlighted;

        protected MailAccountItemViewModel(ILogger logger, IMailApplication application, IMailAccount mailAccount,
            IObserver<TreeEventArgs> treeObserver, Folder folder)
            : base(logger, application, mailAccount, treeObserver, folder)
        {
            Application = application;
            MailAccount = mailAccount;
            FolderAttributes = folder.FolderAttributes;
        }

        public new IMailApplication Application { get; }

        public IMailAccount MailAccount { get; }

        public OfficeSuite.Organizer.Core.AccountFolder AccountFolder => new OfficeSuite.Organizer.Core.AccountFolder(Account.Account, Id);

        public MailFolderAttributes FolderAttributes { get; }

        public bool IsInbox => FolderAttributes.HasFlag(MailFolderAttributes.Inbox);

        public bool IsSent => FolderAttributes.HasFlag(MailFolderAttributes.Sent);

        public bool IsTrash => FolderAttributes.HasFlag(MailFolderAttributes.Trash);

        public bool IsDrafts => FolderAttributes.HasFlag(MailFolderAttributes.Drafts);

        public bool IsJunk => FolderAttributes.HasFlag(MailFolderAttributes.Junk);

        public bool IsArchive => FolderAttributes.HasFlag(MailFolderAttributes.Archive);

        public bool IsHighlighted
        {
            get => isHighlighted;
            set => SetProperty(ref isHighlighted, value);
        }

        public async Task MarkAllAsRead()
        {
            await Task.Run(() => MailAccount.MailMessages.MarkAllMessagesAsRead(Id));
            await MailAccount.ExecuteCommandsQueueAsync();
        }

        protected override void UpdateFolder(IFolder folder)
        {
            MailAccount.Folders.UpdateFolder((Folder)folder);
        }

        protected override void ExecuteCommandQueue()
        {
            MailAccount.ExecuteCommandsQueueAsync().Forget(Logger);
        }
    }
}
