/*
 * Builds the message list for a single mail folder of one account. The constructor looks up the
 * account and folder to set the display names and the folder options, creates the items, and then
 * builds the commands. Several commands take the folder options, so the options must be read
 * first. CreateListQueryOptions turns the folder into a query that filters on that one folder, has
 * no search text and may preselect a message.
 */
using MiraLor.Localization;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Media;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Common.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Data;
using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Mail.QueryLanguage.Mail;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels
{
    public class FolderMailListViewModel : MailListViewModelBase
    {
        private readonly MailFolder folder;
        private readonly IMailApplication mailApplication;

        public FolderMailListViewModel(SortDirection sortDirection, SortType sortType, IObservableAccountItemCollectionFactory<MailMessageSummaryViewModel> collectionFactory, MailFolder folder, IMailApplication mailApplication, ILogger logger) : base(logger, mailApplication, collectionFactory, sortDirection, sortType)
        {
            this.folder = folder;
            this.mailApplication = mailApplication;

            // Exposes the shown folder as an account plus folder id, the same pair that
            // CreateListQueryOptions filters on.
            AccountFolder = new AccountFolder(folder.Account, folder.FolderId);

            // If the account or the folder cannot be found, this constructor leaves the names and
            // FolderOptions unset, and the commands get whatever FolderOptions holds.
            if(application.GetAccount<IMailAccount>(folder.Account) is IMailAccount account)
            {
                NamedObjectName = account.MailAddress;
                if(account.Folders.GetFolder(folder.FolderId) is Folder storageFolder)
                {
                    MailListSourceName = storageFolder.Name;
                    FolderOptions = storageFolder.GetOptions();
                }
            }

            // Every command below is handed Items and SelectionInfo, so the items are created
            // first.
            CreateItems(sortDirection, sortType);

            CreateBaseCommands();

            // FolderOptions is passed as a value, so these commands keep the options read above
            // even if the property changes later.
            MarkAllAsReadCommand = new MarkAllAsReadUnreadCommand(FolderOptions, Items, SelectionInfo, application, logger);
            ArchiveSelectedMailMessagesCommand = new ArchiveSelectedMailMessagesCommand(FolderOptions, Items, SelectionInfo, application, logger);
            MailMessageSendCommand = new MailMessageSendCommand(FolderOptions, SelectionInfo, application, logger);
            NotJunkCommand = new NotJunkCommand(FolderOptions, Items, SelectionInfo, application, logger);

            // Overwrites the junk command created in CreateBaseCommands, so this must stay after
            // that call. In a junk folder, moving to junk is disabled.
            if (FolderOptions.HasFlag(FolderOptions.Junk))
            {
                MoveToJunkCommand = new DisabledCommand();
            }
        }


        public AccountFolder AccountFolder { get; }

        protected override ListQueryOptions CreateListQueryOptions()
        {
            var filterOptions = new FilterOptions(new List<AccountFolder>
            {
                new AccountFolder(folder.Account, folder.FolderId)
            },
            folder.FilterColumns);

            AccountItem initialSelected = null;
            // Only a positive id preselects a message; 0 or a negative id leaves nothing
            // preselected.
            if(folder.InitialSelectedMessageId > 0)
            {
                initialSelected = new AccountItem(folder.Account, folder.InitialSelectedMessageId);
            }
            // No search is applied: both text arguments are empty and the parameter map has no
            // entries, so the query rests on the folder filter and its columns.
            return new ListQueryOptions(
                initialSelected,
                filterOptions.Columns,
                string.Empty,
                string.Empty,
                new Dictionary<Guid, SpecialKeywords>(),
                SearchType.Everywhere,
                LogicalOperator.And,
                filterOptions.Accounts,
                filterOptions.AccountFolders);
        }

        /// <summary>
        /// Adds nothing to the base disposal; unlike the search view, this view holds no event
        /// subscriptions to release.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
