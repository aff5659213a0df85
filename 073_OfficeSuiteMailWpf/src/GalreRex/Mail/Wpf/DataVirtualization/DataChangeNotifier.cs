/*
 * Turns an account's message created, indexed, updated and deleted events into DataAdded,
 * DataUpdated and DataRemoved events carrying summary view models for one folder. Subscription
 * happens in the constructor and lasts until Dispose, which sets the disposed flag and unhooks the
 * four handlers. Deleted and updated messages are wrapped by the view model factory synchronously,
 * while created and indexed messages share one path that loads view models by id on a pool thread
 * and raises DataAdded afterwards. Every handler first checks the disposed flag, and the
 * asynchronous path checks it again after loading because Dispose can run while the load is in
 * flight.
 */
namespace GalreRex.Mail.Wpf.DataVirtualization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using Framework;
    using Organizer.Wpf.DataVirtualization;
    using Mail.Core;
    using Mail.Core.Messages;
    using Mail.Common.Enums;
    using Storage.Entities;
    using Wpf.Core;
    using ViewModels;

    /// <summary>
    ///     Class implements the <see cref="IDataChangeNotifier"/>.
    /// </summary>
    public class DataChangeNotifier : IDataChangeNotifier<MailMessageSummaryViewModel>
    {
        #region Constants

        private const int bufferingTimeoutMilliseconds = 50;

        #endregion

        #region Fields

        private readonly IDataLoader<MailMessageSummaryViewModel, IMailMessageSummaryLight> loader;
        private readonly int folderId;
        private readonly IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory;
        private readonly ILogger logger;
        private readonly IMailAccount mailAccount;
        private AtomicBoolean disposed = new AtomicBoolean(false);

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataChangeNotifier"/> class.
        /// </summary>
        public DataChangeNotifier(
            IMailAccount mailAccount,
            int folderId,
            ILogger logger,
            IDataLoader<MailMessageSummaryViewModel, IMailMessageSummaryLight> loader,
            IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory)
        {
            this.loader = loader;
            this.folderId = folderId;
            this.mailMessageSummaryViewModelFactory = mailMessageSummaryViewModelFactory;
            this.logger = logger;
            this.mailAccount = mailAccount;

            mailAccount.MailMessagesDeleted += this.MailAccount_MailMessagesDeleted;
            mailAccount.MailMessagesCreated += this.MailAccount_MailMessagesCreated;
            mailAccount.MailMessagesUpdated += this.MailAccount_MailMessagesUpdated;
            mailAccount.MailMessagesIndexed += this.MailAccount_MessagesIndexed;
        }
        #endregion

        #region IDataChangeNotifier<MailMessageSummaryViewModel> Members

        /// <summary>
        /// Occurs when data added.
        /// </summary>
        public event EventHandler<DataItemsEventArgs<MailMessageSummaryViewModel>> DataAdded;

        /// <summary>
        /// Occurs when data removed.
        /// </summary>
        public event EventHandler<DataItemsEventArgs<MailMessageSummaryViewModel>> DataRemoved;

        /// <summary>
        /// Occurs when data changed.
        /// </summary>
        public event EventHandler<DataItemsEventArgs<MailMessageSummaryViewModel>> DataUpdated;

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        public void Dispose()
        {
            // Set before unsubscribing so that a handler already running, or a load still
            // awaiting, sees the flag and raises nothing.
            this.disposed.SetValue(true);

            this.mailAccount.MailMessagesDeleted -= this.MailAccount_MailMessagesDeleted;
            this.mailAccount.MailMessagesCreated -= this.MailAccount_MailMessagesCreated;
            this.mailAccount.MailMessagesUpdated -= this.MailAccount_MailMessagesUpdated;
            this.mailAccount.MailMessagesIndexed -= this.MailAccount_MessagesIndexed;
        }

        #endregion

        #region Event Handlers
        private void MailAccount_MessagesIndexed(object sender, MailMessagesIndexed e)
        {
            try
            {
                // Indexed messages are treated exactly like newly created ones and appended
                // through the loader.
                this.MailMessageCreatedHandler(e.Messages);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so a failing notifier cannot break the
                // account's event raising. Failures after the await in MailMessageCreatedHandler
                // are logged there, because an async void method returns at its first await.
                this.logger.LogException(ex);
            }
        }

        private void MailAccount_MailMessagesUpdated(object sender, MailMessagesUpdated e)
        {
            try
            {
                // Exceptions thrown synchronously by the update path are logged here and not
                // rethrown to the account.
                this.MailMessageUpdatedHandler(e.Messages);
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }

        private void MailAccount_MailMessagesCreated(object sender, MailMessagesCreated e)
        {
            try
            {
                // Only failures raised before the handler's first await reach this catch.
                this.MailMessageCreatedHandler(e.Messages);
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }

        private void MailAccount_MailMessagesDeleted(object sender, MailMessagesDeleted e)
        {
            try
            {
                this.MailMessageDeletedHandler(e.Messages);
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }

        private void MailMessageDeletedHandler(IEnumerable<IMailMessageSummaryLight> messages)
        {
            if (this.disposed.Value)
            {
                return;
            }

            // The folder is looked up on every event rather than cached, so a folder that no
            // longer exists simply produces no event.
            var folder = this.mailAccount.Folders.GetFolder(this.folderId);

            if (folder == null)
            {
                return;
            }

            // The messages are wrapped as view models so consumers can match and remove the
            // corresponding rows.
            var viewModels = this.mailMessageSummaryViewModelFactory.Create(
                this.mailAccount,
                messages,
                null,
                folder);
            this.DataRemoved?.Invoke(this, new DataItemsEventArgs<MailMessageSummaryViewModel> { DataItems = viewModels });
        }

        private void MailMessageUpdatedHandler(IEnumerable<IMailMessageSummaryLight> messages)
        {
            // An empty batch raises nothing; Count() enumerates the sequence, as do the later
            // queries on it.
            if (this.disposed.Value || messages.Count() == 0)
            {
                return;
            }

            var folder = this.mailAccount.Folders.GetFolder(this.folderId);

            if (folder == null)
            {
                return;
            }

            // Deferred query: it is re-run by Count, by the factory and by Except, each time over
            // messages.
            var deletedMessages = messages.Where(m => m.CombinedFlags.HasFlag(MailMessageFlags.Deleted));

            // Updates that carry the Deleted flag are reported as removals. For example, three
            // updated messages with one flagged Deleted raise DataRemoved with one item and then
            // DataUpdated with two.
            if (deletedMessages.Count() > 0)
            {
                var removedViewModels = this.mailMessageSummaryViewModelFactory.Create(
                    this.mailAccount,
                    deletedMessages,
                    null,
                    folder);
                this.DataRemoved?.Invoke(this, new DataItemsEventArgs<MailMessageSummaryViewModel> { DataItems = removedViewModels });
            }

            // Except also drops duplicate entries, so a message listed twice is reported once.
            var updatedMessages = messages.Except(deletedMessages);

            if (updatedMessages.Count() > 0)
            {
                var updatedViewModels = this.mailMessageSummaryViewModelFactory.Create(
                    this.mailAccount,
                    updatedMessages,
                    null,
                    folder);
                this.DataUpdated?.Invoke(this, new DataItemsEventArgs<MailMessageSummaryViewModel> { DataItems = updatedViewModels });
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; the try block below is the only place
        /// later failures are logged.
        /// </summary>
        private async void MailMessageCreatedHandler(IEnumerable<IMailMessageSummaryLight> messages)
        {
            if (this.disposed.Value)
            {
                return;
            }

            try
            {
                // LoadItems is given only the message ids, and runs on a pool thread so the event
                // source is not held up by loading.
                var vms = await System.Threading.Tasks.Task.Run(() => this.loader.LoadItems(messages.Select(m => m.Id)));
                // Dispose may have run while loading, in which case the loaded items are
                // discarded.
                if (this.disposed.Value)
                {
                    return;
                }

                this.DataAdded?.Invoke(this, new DataItemsEventArgs<MailMessageSummaryViewModel> { DataItems = vms });
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }
        #endregion
    }
}
