/*
 * Turns account-wide message events into batched add, remove and update notifications for the
 * virtualized message list of one folder. The constructor builds four Rx pipelines. Each one keeps
 * only messages of this folder, groups them into 50 ms windows, drops empty windows, moves to the
 * dispatcher, and on an error logs it and completes. Deletions raise DataRemoved. Updates are
 * split into removals and updates. Creations and indexing both reload view models through the
 * loader and raise DataAdded. Dispose sets a flag that each handler checks, then tears down the
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GalreRex.Framework;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Messages;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.ViewModels;

namespace GalreRex.Mail.Wpf.DataVirtualization
{
	public class DataChangeNotifier : IDataChangeNotifier<MailMessageSummaryViewModel>
	{
		/// <summary>
		/// Example: three creation events arriving within 50 ms, each with two matching messages,
		/// reach the handler as one list of six.
		/// </summary>
		private const int bufferingTimeoutMilliseconds = 50;
		private readonly IDataLoader<MailMessageSummaryViewModel> loader;
		private readonly int folderId;
		private readonly IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory;
		private readonly ILogger logger;
		private readonly IMailAccount mailAccount;
		/// <summary>
		/// Read by the handlers both before and after the await in MailMessageCreatedHandler, while
		/// Dispose may set it.
		/// </summary>
		private readonly AtomicBoolean disposed = new AtomicBoolean(false);
		private CompositeDisposable subscriptions = new CompositeDisposable();

		public DataChangeNotifier(IMailAccount mailAccount, int folderId, ILogger logger, IDataLoader<MailMessageSummaryViewModel> loader, IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory)
		{
			this.loader = loader;
			this.folderId = folderId;
			this.mailMessageSummaryViewModelFactory = mailMessageSummaryViewModelFactory;
			this.logger = logger;
			this.mailAccount = mailAccount;

			subscriptions.Add(Observable.FromEventPattern<MailMessagesDeleted>(mailAccount, nameof(IMailAccount.MailMessagesDeleted))
										.SelectMany(e => e.EventArgs.Messages.Where(m => m.OldFolderId == this.folderId))
										.Buffer(TimeSpan.FromMilliseconds(bufferingTimeoutMilliseconds))
										.Where(p => p.Count > 0)
										.ObserveOnDispatcher()
										.Catch<IList<IMailMessageSummaryLight>, Exception>(ex => { this.logger.Log(LogType.Error, "Exception in DataChangeNotifier"); this.logger.LogException(ex); return Observable.Empty<IList<IMailMessageSummaryLight>>(); })
										.Subscribe(messages => MailMessageDeletedHandler(messages)));

			subscriptions.Add(Observable.FromEventPattern<MailMessagesCreated>(mailAccount, nameof(IMailAccount.MailMessagesCreated))
										.SelectMany(e => e.EventArgs.Messages.Where(m => m.FolderId == folderId))
										.Buffer(TimeSpan.FromMilliseconds(bufferingTimeoutMilliseconds))
										.Where(p => p.Count > 0)
										.ObserveOnDispatcher()
										.Catch<IList<IMailMessageSummaryLight>, Exception>(ex => { this.logger.Log(LogType.Error, "Exception in DataChangeNotifier"); this.logger.LogException(ex); return Observable.Empty<IList<IMailMessageSummaryLight>>(); })
										.Subscribe(messages => MailMessageCreatedHandler(messages)));

			subscriptions.Add(Observable.FromEventPattern<MailMessagesUpdated>(mailAccount, nameof(IMailAccount.MailMessagesUpdated))
										.SelectMany(e => e.EventArgs.Messages.Where(m => m.FolderId == folderId))
										.Buffer(TimeSpan.FromMilliseconds(bufferingTimeoutMilliseconds))
										.Where(p => p.Count > 0)
										.ObserveOnDispatcher()
										.Catch<IList<IMailMessageSummaryLight>, Exception>(ex => { this.logger.Log(LogType.Error, "Exception in DataChangeNotifier"); this.logger.LogException(ex); return Observable.Empty<IList<IMailMessageSummaryLight>>(); })
										.Subscribe(messages => MailMessageUpdatedHandler(messages)));

			// Indexed messages are treated as new items and go through the same handler as created
			// ones.
			subscriptions.Add(Observable.FromEventPattern<MailMessagesIndexed>(mailAccount, nameof(IMailAccount.MessagesIndexed))
										.SelectMany(e => e.EventArgs.Messages.Where(m => m.FolderId == folderId))
										.Buffer(TimeSpan.FromMilliseconds(bufferingTimeoutMilliseconds))
										.Where(p => p.Count > 0)
										.ObserveOnDispatcher()
										.Catch<IList<IMailMessageSummaryLight>, Exception>(ex => { this.logger.Log(LogType.Error, "Exception in DataChangeNotifier"); this.logger.LogException(ex); return Observable.Empty<IList<IMailMessageSummaryLight>>(); })
										.Subscribe(messages => MailMessageCreatedHandler(messages)));
		}

		public event EventHandler<DataItemsEventArgs<MailMessageSummaryViewModel>> DataAdded;

		public event EventHandler<DataItemsEventArgs<MailMessageSummaryViewModel>> DataRemoved;

		public event EventHandler<DataItemsEventArgs<MailMessageSummaryViewModel>> DataUpdated;

		private void MailMessageDeletedHandler(IEnumerable<IMailMessageSummaryLight> messages)
		{
			if (!disposed.Value)
			{
				var folder = this.mailAccount.Folders.GetFolder(folderId);
				// If the folder cannot be found, the batch is dropped and no event is raised.
				if (folder == null)
				{
					return;
				}

				var mailMessages = mailMessageSummaryViewModelFactory.Create(mailAccount, messages, null, folder);
				this.DataRemoved?.Invoke(this, new DataItemsEventArgs<MailMessageSummaryViewModel> { DataItems = mailMessages });
			}
		}

		private void MailMessageUpdatedHandler(IEnumerable<IMailMessageSummaryLight> messages)
		{
			if (!disposed.Value && messages.Count() > 0)
			{
				var folder = this.mailAccount.Folders.GetFolder(folderId);
				if (folder == null)
				{
					return;
				}

				// Example: a batch of five where two carry the Deleted flag raises DataRemoved
				// with two items and then DataUpdated with the other three.
				var delete = messages.Where(m => m.CombinedFlags.HasFlag(Common.Enums.MailMessageFlags.Deleted));
				if (delete.Count() > 0)
				{
					var mailMessages = mailMessageSummaryViewModelFactory.Create(mailAccount, delete, null, folder);
					this.DataRemoved?.Invoke(this, new DataItemsEventArgs<MailMessageSummaryViewModel> { DataItems = mailMessages });
				}

				// Both delete and update are deferred queries, so they are re-evaluated by each
				// Count() call and by the factory call.
				var update = messages.Except(delete);
				if (update.Count() > 0)
				{
					var mailMessages = mailMessageSummaryViewModelFactory.Create(mailAccount, update, null, folder);
					this.DataUpdated?.Invoke(this, new DataItemsEventArgs<MailMessageSummaryViewModel> { DataItems = mailMessages });
				}
			}
		}

		/// <summary>
		/// async void: an exception from LoadItems is not caught by the Catch in the pipeline, so
		/// it is logged here.
		/// </summary>
		private async void MailMessageCreatedHandler(IEnumerable<IMailMessageSummaryLight> messages)
		{
			if (!disposed.Value)
			{
				try
				{
					// The loader runs off the dispatcher thread. The await resumes on the captured
					// context, so the event is raised from the context the handler started on.
					var mailMessages = await Task.Run(() =>
					{
						// The id projection is built inside the task, so it is enumerated during
						// LoadItems there.
						var ids = messages.Select(m => m.Id);
						var viewModels = this.loader.LoadItems(ids);
						return viewModels;
					});

					// Disposal is rechecked after the await, so a batch loaded during Dispose is
					// not raised.
					if (disposed.Value)
					{
						return;
					}

					this.DataAdded?.Invoke(this, new DataItemsEventArgs<MailMessageSummaryViewModel> { DataItems = mailMessages });
				}
				catch (Exception ex)
				{
					this.logger.LogException(ex);
				}
			}
		}

		public void Dispose()
		{
			// The flag is set before the subscriptions are disposed, so a handler already queued,
			// or a load still in flight, raises nothing.
			this.disposed.SetValue(true);
			this.subscriptions?.Dispose();
		}
	}
}
