/*
 * Shared base for the mail list view models, adding mail commands, title display and sorting on
 * top of ListViewModelBase2. Derived lists implement VirtualItemSourceFactory and pass their sort
 * through CreateSort. InitializeCommands fills the commands common to every mail list, and derived
 * lists override it to add or replace folder-specific ones. IMailListSource.Name and
 * INamedObject.Name are answered through two protected properties that subclasses set.
 */
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using System;
using System.Windows.Input;
using SortDirection = OfficeSuite.Framework.SortDirection;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands2;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels
{
    using Enums = OfficeSuite.Organizer.Wpf.Enums;

    public abstract class MailListViewModelBase2 : ListViewModelBase2, IMailListSource, INamedObject
    {
        /// <summary>
        /// Handed to the commands that report progress, here and in derived lists.
        /// </summary>
        protected readonly ShowProgressInteractionRequest showProgressInteractionRequest;

        /// <summary>
        /// Builds the virtual collection for a view mode and sort; each derived list supplies its
        /// own query.
        /// </summary>
        public abstract IVirtualCollectionViewManager VirtualItemSourceFactory(ViewMode viewMode, SortDirection sortDirection, Enums.SortType sortType);

        public MailListViewModelBase2(OfficeSuite.Framework.ILogger logger, Organizer.Core.IApplication application, SortDirection sortDirection, Enums.SortType sortType, ShowProgressInteractionRequest showProgressInteractionRequest)
            : base(logger, application, sortDirection, sortType)
        {
            this.showProgressInteractionRequest = showProgressInteractionRequest;
        }

        /// <summary>
        /// Every command created here shares the given source and selection; NotJunkCommand,
        /// MailMessageSendCommand, MarkAllAsReadCommand and the archive commands stay null unless a
        /// subclass sets them.
        /// </summary>
        public virtual void InitializeCommands(IMailMessageSource mailItemsSource, VirtualItemSelection selection)
        {
            DeleteAllMailMessagesCommand = new DeleteAllMailMessagesCommand(mailItemsSource, selection, application, logger, showProgressInteractionRequest);
            DeletePernamentMailMessagesCommand = new DeletePernamentMailMessagesCommand(mailItemsSource, selection, application, logger, showProgressInteractionRequest);
            DeleteMailMessagesCommand = new DeleteMailMessagesCommand(mailItemsSource, selection, application, logger, showProgressInteractionRequest);
            // One command type serves both read and unread: FlagOperation.Set for
            // MarkAsReadCommand, Clear for MarkAsUnreadCommand.
            MarkAsReadCommand = new MarkAsReadUnreadCommand(mailItemsSource, selection, false, FlagOperation.Set, application, logger, showProgressInteractionRequest);
            MarkAsUnreadCommand = new MarkAsReadUnreadCommand(mailItemsSource, selection, false, FlagOperation.Clear, application, logger, showProgressInteractionRequest);
            ToggleReadCommand = new ToggleReadCommand(mailItemsSource, selection, application, logger, showProgressInteractionRequest);
            SetUnsetMailMessageFlagCommand = new SetUnsetMailMessagesFlagCommand(mailItemsSource, selection, application, logger, showProgressInteractionRequest);
            MarkSelectedMessageAsReadCommand = new MarkSelectedMessageAsReadCommand(mailItemsSource, selection, application, logger);
            MoveToJunkCommand = new MoveMailMessagesToJunkCommand(mailItemsSource, selection, application, logger, showProgressInteractionRequest);
            MoveToInboxCommand = new MoveMailMessagesToInboxCommand(mailItemsSource, selection, application, logger, showProgressInteractionRequest);
        }

        /// <summary>
        /// Folders marked ShowSenders show senders in the title column; every other folder shows
        /// recipients.
        /// </summary>
        protected TitleDisplayMode TitleDisplayMode => FolderOptions.HasFlag(FolderOptions.ShowSenders) ? TitleDisplayMode.Senders : TitleDisplayMode.Recipients;

        /// <summary>
        /// Maps the UI sort type to a storage sort key and appends tie-breakers so rows with equal
        /// keys keep a fixed order. For example, Subject ascending yields Subject ascending, then
        /// ReceivedDate descending, then Id ascending.
        /// </summary>
        protected Sort CreateSort(SortDirection sortDirection, Enums.SortType sortType)
        {
            // DateReceived and DateSent both map to ReceivedDate; any sort type not listed throws
            // NotImplementedException.
            SortPropertyType propertyType = sortType switch
            {
                Enums.SortType.Subject => SortPropertyType.Subject,
                Enums.SortType.From => SortPropertyType.From,
                Enums.SortType.Size => SortPropertyType.Size,
                Enums.SortType.To => SortPropertyType.To,
                Enums.SortType.HasAttachments => SortPropertyType.HasAttachments,
                Enums.SortType.DateReceived => SortPropertyType.ReceivedDate,
                Enums.SortType.IsFlagged => SortPropertyType.Flagged,
                Enums.SortType.IsUnread => SortPropertyType.Unread,
                Enums.SortType.IsDraft => SortPropertyType.IsDraft,
                Enums.SortType.Importance => SortPropertyType.Importance,
                Enums.SortType.DateSent => SortPropertyType.ReceivedDate,
                _ => throw new NotImplementedException()
            };

            Sort sort = null;

            // Date is not added a second time as a tie-breaker when it is already the main key.
            if (propertyType != SortPropertyType.ReceivedDate)
            {
                sort = new Sort([
                    new SortProperty(propertyType, sortDirection),
                    new SortProperty(SortPropertyType.ReceivedDate, SortDirection.Descending),
                    new SortProperty(SortPropertyType.Id, SortDirection.Ascending)
                ]);
            }
            else
            {
                // Example: DateSent descending gives ReceivedDate descending, then Id ascending.
                sort = new Sort([
                    new SortProperty(propertyType, sortDirection),
                    new SortProperty(SortPropertyType.Id, SortDirection.Ascending)
                ]);
            }

            return sort;
        }

        /// <summary>
        /// The setter is protected so derived lists can swap the command, as the folder list does
        /// for junk folders.
        /// </summary>
        public ICommand MoveToJunkCommand { get; protected set; }

        public ICommand MoveToInboxCommand { get; set; }

        public ICommand NotJunkCommand { get; set; }

        public ICommand DeleteAllMailMessagesCommand { get; set; }

        public ICommand DeletePernamentMailMessagesCommand { get; set; }

        public ICommand DeleteMailMessagesCommand { get; set; }

        public ICommand MailMessageSendCommand { get; set; }

        public ICommand ArchiveAllMailMessagesCommand { get; set; }

        public ICommand ArchiveSelectedMailMessagesCommand { get; set; }

        public ICommand MarkAsReadCommand { get; set; }

        public ICommand MarkAsUnreadCommand { get; set; }

        public ICommand MarkAllAsReadCommand { get; set; }

        public ICommand ToggleReadCommand { get; set; }

        public ICommand SetUnsetMailMessageFlagCommand { get; set; }

        public ICommand MarkSelectedMessageAsReadCommand { get; set; }

        /// <summary>
        /// Set by subclasses and exposed as IMailListSource.Name: the folder's name for a folder
        /// list, the search-results caption for a search list.
        /// </summary>
        protected string MailListSourceName { get; set; }

        string IMailListSource.Name => MailListSourceName;

        /// <summary>
        /// Exposed as INamedObject.Name: the account's mail address for a folder list, the quoted
        /// search text for a search list.
        /// </summary>
        protected string NamedObjectName { get; set; }

        string INamedObject.Name => NamedObjectName;
    }
}
