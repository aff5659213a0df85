using System;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Mail.Wpf.Controls.TreeView
{
    /// <summary>
    /// The root of a mail account in the folder tree, named after the account. Opening it opens
    /// the account's inbox.
    /// </summary>
    public class MailAccountRootViewModel : MailAccountItemViewModel, IAccountRootNodeViewModel
    {
        private readonly Func<IMailAccount, Folder, MailFolderViewModel> mailFolderViewModelFactory;

        public MailAccountRootViewModel(ILogger logger, IMailApplication application, IMailAccount mailAccount,
            IObserver<TreeEventArgs> treeObserver, Folder folder,
            Func<IMailAccount, Folder, MailFolderViewModel> mailFolderViewModelFactory)
            : base(logger, application, mailAccount, treeObserver, folder)
        {
            this.mailFolderViewModelFactory = mailFolderViewModelFactory;
            Name = mailAccount.DisplayName;
        }

        public override bool IsEditable => false;

        public override bool IsDeletable => false;

        public override bool IsLocal
        {
            get => true;
            protected set
            {
            }
        }

        protected override AccountItemViewModel CreateChild(ILogger logger, IApplication application, IAccount account, IFolder folder) =>
            mailFolderViewModelFactory(MailAccount, folder as Folder);
    }
}
