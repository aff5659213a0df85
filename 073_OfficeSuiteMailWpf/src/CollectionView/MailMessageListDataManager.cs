/*
 * Keeps a mail message list in step with application and account events, and builds the grouped,
 * sorted collection view shown for it. The constructor subscribes to the application's flag-change
 * event and to the delete, create, update and index events of each resolvable account in the query
 * options, then loads the initial data; Dispose(bool) removes the same subscriptions. Created,
 * indexed and updated messages pass through FilterItemsAsync before reaching CollectionView, while
 * deletions go straight to it. Each account handler raises CountChanged after its changes are
 * applied. CreateComparer and CreateBridgeCollectionView map each supported SortType to a matching
 * composite comparer and grouping, and both throw NotSupportedException for any other value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Filters;
using OfficeSuite.Mail.Wpf.CollectionView.Groups;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.CoreServices;
using OfficeSuite.Mail.Wpf.Filters;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Common.Cache;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Framework.Helpers.SmartDisposable;
using ILogger = OfficeSuite.Framework.ILogger;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Wpf.CollectionView
{
    using OfficeSuite.Organizer.Wpf.CollectionView;

    /// <summary>
    /// Stores MailMessageSummaryLight entries in the base list manager but presents them to
    /// interface callers as MailMessageSummaryViewModel items.
    /// </summary>
    internal class MailMessageListDataManager : ListDataManagerBase<IMailAccount, MailMessageSummaryLight>, IObservableAccountItemCollection<MailMessageSummaryViewModel>
    {
        /// <summary>
        /// Nonzero while UpdateMessage is pushing a change into CollectionView. A nested
        /// UpdateMessage call made during that push sees a nonzero value and returns without doing
        /// anything.
        /// </summary>
        private int reentrancyCounter;
        private readonly IMailMessageSummaryViewModelFactory2 mailMessageSummaryViewModelFactory;
        private readonly IMailApplication mailApplication;

        public MailMessageListDataManager(ListQueryOptions options,
            SortDirection sortDirection,
            SortType sortType,
            IMailApplication application,
            ILogger logger,
            IMailMessageSummaryViewModelFactory2 mailMessageSummaryViewModelFactory,
            IThreadPoolDispatcher threadPoolDispatcher,
            IQueryExpressionBuilder<MailMessageSummaryLight> queryExpressionBuilder,
            IDataManagerDataLoader<MailMessageSummaryLight> dataLoader)
            : base(
            options,
            sortDirection,
            sortType,
            application,
            logger,
            threadPoolDispatcher,
            queryExpressionBuilder,
            dataLoader,
            new QueryOptionsFactory())
        {
            // Dispose(bool) removes this handler through mailApplication, which is set to this
            // same application object a few lines below.
            application.MessageFlagsChanged += Application_MessageFlagsChanged;

            this.mailMessageSummaryViewModelFactory = mailMessageSummaryViewModelFactory;
            mailApplication = application;
            // An account the application cannot resolve to an IMailAccount is skipped and gets no
            // subscriptions. Dispose(bool) repeats the same lookup to find the handlers to remove.
            foreach (Account account in options.Accounts)
            {
                IMailAccount mailAccount = application.GetAccount<IMailAccount>(account);
                if (mailAccount != null)
                {
                    mailAccount.MailMessagesDeleted += MailAccount_MailMessagesDeleted;
                    mailAccount.MailMessagesCreated += MailAccount_MailMessagesCreated;
                    mailAccount.MailMessagesUpdated += MailAccount_MailMessagesUpdated;
                    mailAccount.MailMessagesIndexed += MailAccount_MessagesIndexed;
                }
            }

            // The initial contents load at the end of construction, after the factory and
            // application fields used by the handlers and views are assigned.
            data = LoadFromDatabase();
        }


        /// <summary>
        /// Passes the event's account, id and three flag values on to UpdateMessage, which builds
        /// the partial summary sent to the view.
        /// </summary>
        private void Application_MessageFlagsChanged(object sender, AccountMessageFlagsChangedEventArgs e)
        {
            UpdateMessage(e.Account, e.MessageId, e.Flags, e.ModifiedFlagsBits, e.ClientFlags);
        }

        /// <summary>
        /// Builds a partial summary carrying only identity and flag data and hands it to
        /// CollectionView.Update. The finally block restores the counter even when Update throws,
        /// so one failure does not make every later update a no-op.
        /// </summary>
        private void UpdateMessage(Account account, int messageId, MailMessageFlags flags, int modifiedFlagsBits, ClientFlags clientFlags)
        {
            if (reentrancyCounter == 0)
            {
                try
                {
                    reentrancyCounter++;
                    // Only Account, Id, OriginalFlags, ModifiedFlagsBits and ClientFlags are set;
                    // every other property keeps its default value.
                    MailMessageSummaryLight mailMessageSummaryLight = new MailMessageSummaryLight()
                    {
                        Account = account,
                        Id = messageId,
                        OriginalFlags = flags,
                        ModifiedFlagsBits = modifiedFlagsBits,
                        ClientFlags = clientFlags
                    };
                    CollectionView.Update(mailMessageSummaryLight);
                }
                finally
                {
                    reentrancyCounter--;
                }
            }
        }

        /// <summary>
        /// Deletions are not filtered; each message is simply removed by account and id. Exceptions
        /// are logged here and are not passed back to the code that raised the event.
        /// </summary>
        void MailAccount_MailMessagesDeleted(object sender, MailMessagesDeleted e)
        {
            try
            {
                MailMessageDeletedHandlerCore((sender as IMailAccount).Account, e.Messages);
                RaiseCountChanged();
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Removal uses each message's own Account and Id.
        /// </summary>
        void MailMessageDeletedHandlerCore(Account account, IEnumerable<IMailMessageSummaryLight> messages)
        {
            foreach (IMailMessageSummaryLight msg in messages)
            {
                CollectionView.Remove(msg.Account, msg.Id);
            }
        }

        /// <summary>
        /// Subscriptions are removed only when disposing is true. Accounts are looked up again
        /// through application in the same way the constructor looked them up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mailApplication.MessageFlagsChanged -= Application_MessageFlagsChanged;
                foreach (Account account in options.Accounts)
                {
                    IMailAccount mailAccount = application.GetAccount<IMailAccount>(account);
                    if (mailAccount != null)
                    {
                        mailAccount.MailMessagesDeleted -= MailAccount_MailMessagesDeleted;
                        mailAccount.MailMessagesCreated -= MailAccount_MailMessagesCreated;
                        mailAccount.MailMessagesUpdated -= MailAccount_MailMessagesUpdated;
                        mailAccount.MailMessagesIndexed -= MailAccount_MessagesIndexed;
                    }
                }
            }
        }

        /// <summary>
        /// Because this is async void, control returns to the event source at the first await that
        /// does not complete at once. Cancellation is therefore swallowed and other exceptions are
        /// logged here, since nothing else observes them.
        /// </summary>
        async void MailAccount_MailMessagesCreated(object sender, MailMessagesCreated e)
        {
            try
            {
                await MailMessageCreatedHandlerCore((sender as IMailAccount).Account, e.Messages);
                RaiseCountChanged();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Converts every message to a MailMessageSummaryLight and passes the list to
        /// FilterItemsAsync with true as its third argument, which the update path omits. Each
        /// message it returns is converted again and added to CollectionView.
        /// </summary>
        async Task MailMessageCreatedHandlerCore(Account account, IEnumerable<IMailMessageSummaryLight> messages)
        {
            messages = await FilterItemsAsync(account, messages.Select(m => m.ToSummaryLight()).ToList(), true);
            foreach (IMailMessageSummaryLight msg in messages)
            {
                CollectionView.Add(msg.ToSummaryLight());
            }
        }

        /// <summary>
        /// Uses the same error handling as the created handler: cancellation is ignored, other
        /// exceptions are logged, and CountChanged is raised only after the handler finishes
        /// without error.
        /// </summary>
        async void MailAccount_MailMessagesUpdated(object sender, MailMessagesUpdated e)
        {
            try
            {
                await MailMessageUpdatedHandler((sender as IMailAccount).Account, e.Messages);
                RaiseCountChanged();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Splits a batch into store-deleted messages and the rest. For example, in a batch of
        /// three with one flagged DeletedFromStore, that one is removed from the view. The other
        /// two go through FilterItemsAsync; a returned message already in the view has its flags
        /// updated, and one not yet in the view is added. Messages the filter does not return are
        /// left as they are in the view.
        /// </summary>
        async Task MailMessageUpdatedHandler(Account account, IEnumerable<IMailMessageSummaryLight> messages)
        {
            // An empty batch does nothing, and no filter call is made.
            if (messages.Any())
            {
                // This is a deferred query, so it is evaluated again by Any, by the delete loop
                // and by Except.
                IEnumerable<IMailMessageSummaryLight> removedMessages = messages.Where(m => m.CombinedFlags.HasFlag(MailMessageFlags.DeletedFromStore));
                if (removedMessages.Any())
                {
                    // Only removedMessages are passed in; removing messages that are not in the
                    // view is expected to do nothing.
                    MailMessageDeletedHandlerCore(account, removedMessages);
                }

                IEnumerable<IMailMessageSummaryLight> others = messages.Except(removedMessages);
                if (others.Any())
                {
                    // Only the non-deleted messages are filtered, without the extra argument that
                    // the created path passes.
                    messages = await FilterItemsAsync(account, others.Select(m => m.ToSummaryLight()).ToList());

                    foreach (IMailMessageSummaryLight msg in messages)
                    {
                        if (CollectionView.Contains(account, msg.Id))
                        {
                            // Existing entries get only their flag values refreshed, and the
                            // reentrancy guard in UpdateMessage applies here too.
                            UpdateMessage(msg.Account, msg.Id, msg.OriginalFlags, msg.ModifiedFlagsBits, msg.ClientFlags);
                        }
                        else
                        {
                            // A message that was not in the view but passes the filter now is
                            // added as a new entry.
                            CollectionView.Add(msg.ToSummaryLight());
                        }
                    }                   
                }
            }
        }

        /// <summary>
        /// Indexed messages take the same path as created ones: they are filtered, then added, then
        /// CountChanged is raised.
        /// </summary>
        async void MailAccount_MessagesIndexed(object sender, MailMessagesIndexed e)
        {
            try
            {
                await MailMessageCreatedHandlerCore((sender as IMailAccount).Account, e.Messages);
                RaiseCountChanged();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// A generic helper so that each sort branch can pass its own concrete group type. It
        /// builds the bridge view with the shared view-model factory.
        /// </summary>
        protected IMailMessagesBridgeGroupCollectionView BrigeCollectionViewFactory<TGroup>(List<MailMessageSummaryLight> messages,
            IComparer<MailMessageSummaryLight> comparer,
            IGrouping<TGroup, MailMessageSummaryLight> grouping,
            SortType sortType)
            where TGroup : MailMessageSummaryLight, IGroup<MailMessageSummaryLight>
        {
            return new MailMessagesBridgeGroupCollectionView<TGroup>(mailMessageSummaryViewModelFactory, messages, comparer, sortType, grouping);
        }

        /// <summary>
        /// Chooses a grouping for the sort type and builds the bridge view over the given messages.
        /// An unsupported sort type throws before any selection is applied.
        /// </summary>
        protected override IEntityCollectionView<MailMessageSummaryLight> CreateBridgeCollectionView(List<MailMessageSummaryLight> messages,
            AccountItem selectedMessage,
            IComparer<MailMessageSummaryLight> comparer,
            SortDirection sortDirection,
            SortType sortType)
        {
            IMailMessagesBridgeGroupCollectionView cv = null;
            if (sortType == SortType.ReceivedDate)
            {
                // The grouping receives today's local date at midnight at the moment the view is
                // built. DeliveryDate below uses this same grouping.
                IGrouping<ReceivedDateGroup, MailMessageSummaryLight> grouping = new ReceivedDateGrouping(DateTime.Now.Date, sortDirection, comparer);
                cv = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.DeliveryDate)
            {
                IGrouping<ReceivedDateGroup, MailMessageSummaryLight> grouping = new ReceivedDateGrouping(DateTime.Now.Date, sortDirection, comparer);
                cv = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.Size)
            {
                // Unlike the other groupings, size grouping also receives the comparer and the
                // sort direction.
                IGrouping<SizeGroup, MailMessageSummaryLight> grouping = new SizeGrouping(comparer, sortDirection);
                cv = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.Flagged)
            {
                IGrouping<FlagGroup, MailMessageSummaryLight> grouping = new FlagGrouping();
                cv = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.Subject)
            {
                IGrouping<SubjectGroup, MailMessageSummaryLight> grouping = new SubjectGrouping();
                cv = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.From)
            {
                IGrouping<FromGroup, MailMessageSummaryLight> grouping = new FromGrouping();
                cv = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.To)
            {
                IGrouping<ToGroup, MailMessageSummaryLight> grouping = new ToGrouping();
                cv = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.Importance)
            {
                IGrouping<ImportanceGroup, MailMessageSummaryLight> grouping = new ImportanceGrouping();
                cv = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.Unread)
            {
                IGrouping<UnreadGroup, MailMessageSummaryLight> grouping = new UnreadGrouping();
                cv = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }

            else if (sortType == SortType.Attachment)
            {
                IGrouping<AttachmentsGroup, MailMessageSummaryLight> grouping = new AttachmentsGrouping();
                cv = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }

            else if (sortType == SortType.Draft)
            {
                IGrouping<DraftGroup, MailMessageSummaryLight> grouping = new DraftGrouping();
                cv = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }

            else
            {
                throw new NotSupportedException();
            }

            // A given selection is restored by account and id. Otherwise a non-empty list moves to
            // position 1, not 0, and an empty list gets no current position set here.
            if (selectedMessage != null)
            {
                cv.SetSelectedItemId(selectedMessage.Account, selectedMessage.Id);
            }
            else if (messages.Count > 0)
            {
                cv.MoveCurrentToPosition(1);
            }

            return cv;
        }

        /// <summary>
        /// Maps each sort type to a composite comparer. DeliveryDate shares ReceivedDateComparer
        /// with ReceivedDate. The supported types match those in CreateBridgeCollectionView, so any
        /// type that one accepts, the other accepts too.
        /// </summary>
        protected override CompositeComparer<MailMessageSummaryLight> CreateComparer(ListDataManagerBase<IMailAccount, MailMessageSummaryLight>.Sort sort)
        {
            CompositeComparer<MailMessageSummaryLight> comparer = null;
            if (sort.SortType == SortType.ReceivedDate)
            {
                comparer = new ReceivedDateComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.DeliveryDate)
            {
                comparer = new ReceivedDateComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.Size)
            {
                comparer = new CompositeSizeComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.Flagged)
            {
                comparer = new CompositeFlagComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.Subject)
            {
                comparer = new CompositeSubjectComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.From)
            {
                comparer = new CompositeFromComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.To)
            {
                comparer = new CompositeToComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.Importance)
            {
                comparer = new CompositeImportanceComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.Unread)
            {
                comparer = new CompositeUnreadComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.Attachment)
            {
                comparer = new CompositeAttachmentComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.Draft)
            {
                comparer = new CompositeDraftComparer(sort.SortDirection);
            }
            else
            {
                throw new NotSupportedException();
            }

            return comparer;
        }

        /// <summary>
        /// Returns null when CollectionView is not an IMailMessagesBridgeGroupCollectionView,
        /// because the ?. operator short-circuits the call.
        /// </summary>
        public IEnumerator<MailMessageSummaryViewModel> GetEnumerator()
        {
            return (CollectionView as IMailMessagesBridgeGroupCollectionView)?.GetDataEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Interface subscribers are attached to this class's CountChanged event, so they receive
        /// the notifications raised by the account handlers.
        /// </summary>
        event EventHandler<EventArgs> IObservableAccountItemCollection<MailMessageSummaryViewModel>.CountChanged
        {
            add => CountChanged += value;
            remove => CountChanged -= value;
        }

        /// <summary>
        /// Each explicit interface member forwards to the matching inherited member, so interface
        /// callers and direct callers share one implementation.
        /// </summary>
        ICollectionView IObservableAccountItemCollection<MailMessageSummaryViewModel>.CreateCollectionView(SortDirection sortDirection, AccountItem selectedAccountMessage, SortType sortType) => CreateCollectionView(sortDirection, selectedAccountMessage, sortType);

        void IAccountItemCollection<MailMessageSummaryViewModel>.Remove(Account account, int messageId) => Remove(account, messageId);

        int IAccountItemCollection<MailMessageSummaryViewModel>.Count => Count;

        void IDisposable.Dispose() => Dispose();
    }
}
