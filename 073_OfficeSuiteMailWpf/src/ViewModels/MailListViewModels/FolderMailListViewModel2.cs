/*
 * Presents the messages of one mail folder as a sorted, virtualized list. The constructor records
 * the folder, resolves its account to fill the mail address, folder name and FolderOptions, and
 * then creates the items. InitializeCommands adds the folder-specific commands on top of the base
 * set, passing them the FolderOptions found in the constructor. VirtualItemSourceFactory combines
 * a query limited to this folder with a sort from the base class and hands both, with the view and
 * title modes, to the injected factory.
 */
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands2;
using AccountFolder = OfficeSuite.Organizer.Core.AccountFolder;
using SortDirection = OfficeSuite.Framework.SortDirection;
using FilterOptions = OfficeSuite.Organizer.Wpf.FilterOptions;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels
{
    using Enums = OfficeSuite.Organizer.Wpf.Enums;

    public class FolderMailListViewModel2 : MailListViewModelBase2
    {
        /// <summary>
        /// Injected builder that turns view mode, title display mode, query options and sort into
        /// the virtual collection manager.
        /// </summary>
        private readonly Func<ViewMode, TitleDisplayMode, ListQueryOptions, Sort, IVirtualCollectionViewManager> virtualItemsSourceFactory;

        private readonly MailFolder folder;
        private readonly IMailApplication mailApplication;

        public FolderMailListViewModel2(SortDirection sortDirection, Enums.SortType sortType, Func<ViewMode, TitleDisplayMode, ListQueryOptions, Sort, IVirtualCollectionViewManager> virtualItemsSourceFactory, MailFolder folder, IMailApplication mailApplication, OfficeSuite.Framework.ILogger logger, ShowProgressInteractionRequest showProgressInteractionRequest)
            : base(logger, mailApplication, sortDirection, sortType, showProgressInteractionRequest)
        {
            this.virtualItemsSourceFactory = virtualItemsSourceFactory;
            this.folder = folder;
            this.mailApplication = mailApplication;

            // Identifies this list's folder by account and folder id.
            AccountFolder = new AccountFolder(folder.Account, folder.FolderId);

            // If the account or the folder can't be resolved, the names and FolderOptions keep
            // their defaults.
            IMailAccount account = application.GetAccount<IMailAccount>(folder.Account);

            if (account is not null)
            {
                NamedObjectName = account.MailAddress;
                var folderItem = account.Folders.GetFolder(folder.FolderId);

                if (folderItem is not null)
                {
                    MailListSourceName = folderItem.Name;
                    FolderOptions = folderItem.GetOptions();
                }
            }

            // Comes after the assignments above, so anything it builds sees the folder, its names
            // and its options.
            CreateItems(sortDirection, sortType);
        }

        public override void InitializeCommands(IMailMessageSource mailMessagesProvider, VirtualItemSelection selection)
        {
            // Base commands are created first, so the assignments below replace the shared
            // defaults and are not overwritten by them.
            base.InitializeCommands(mailMessagesProvider, selection);

            MarkAllAsReadCommand = new MarkAllAsReadUnreadCommand(FolderOptions, mailMessagesProvider, selection, application, logger, showProgressInteractionRequest);
            ArchiveSelectedMailMessagesCommand = new ArchiveSelectedMailMessagesCommand(FolderOptions, mailMessagesProvider, selection, application, logger, showProgressInteractionRequest);
            MailMessageSendCommand = new MailMessageSendCommand(FolderOptions, selection, application, logger);
            NotJunkCommand = new NotJunkCommand(FolderOptions, mailMessagesProvider, selection, application, logger, showProgressInteractionRequest);

            // In a junk folder, moving to junk is replaced by a DisabledCommand; other folders
            // keep the base MoveMailMessagesToJunkCommand.
            if (FolderOptions.HasFlag(FolderOptions.Junk))
            {
                MoveToJunkCommand = new DisabledCommand();
            }
        }

        public AccountFolder AccountFolder { get; }

        private ListQueryOptions CreateListQueryOptions()
        {
            // The filter covers only this folder of this account, with the folder's own filter
            // columns.
            FilterOptions filterOptions = new(new List<AccountFolder> { new AccountFolder(folder.Account, folder.FolderId) }, folder.FilterColumns);

            // No search text, query or keywords are given, so the query returns the folder's
            // contents, scoped by SearchType.CurrentFolder and the filter's accounts and folders.
            return new ListQueryOptions(null, filterOptions.Columns, string.Empty, [], new Dictionary<Guid, SpecialKeywords>(), SearchType.CurrentFolder, Organizer.Common.Enums.LogicalOperator.And, filterOptions.Accounts, filterOptions.AccountFolders);
        }

        public override IVirtualCollectionViewManager VirtualItemSourceFactory(ViewMode viewMode, SortDirection sortDirection, Enums.SortType sortType)
        {
            ListQueryOptions listQueryOptions = CreateListQueryOptions();
            Sort sort = CreateSort(sortDirection, sortType);

            // The monitor is disposed when the method returns, so it spans the factory call but
            // not the query and sort built above.
            using var _ = new OfficeSuite.Framework.PerformanceMonitor(logger, nameof(FolderMailListViewModel2)
                                 + ' ' + nameof(VirtualItemSourceFactory));

            return virtualItemsSourceFactory(viewMode, TitleDisplayMode, listQueryOptions, sort);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
