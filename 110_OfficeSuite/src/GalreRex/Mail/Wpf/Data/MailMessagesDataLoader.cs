using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Core.Translators;
using GalreRex.Mail.Wpf.DataVirtualization;
using GalreRex.Mail.Wpf.ViewModels;
using GalreRex.Storage.Data;

namespace GalreRex.Mail.Wpf.Data
{
	/// <summary>
	/// A data loader that applies the filter(s) and sorting as well as brings back mail messages requested.
	/// </summary>
	public class MailMessagesDataLoader : IDataLoader<MailMessageSummaryViewModel>
	{
		private readonly IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory;
		private readonly int folderId;
		private readonly IMailAccount mailAccount;
		private readonly IQuery<IMailMessageSummaryLight> sortQuery;
		private readonly IQuery<IMailMessageSummaryLight> filterQuery;
		private readonly SearchOptions searchOptions;
		private readonly IComparer<MailMessageSummaryViewModel> comparer;
		private readonly Func<IMailMessageSummaryLight, bool> filterFunc;

		/// <summary>
		/// Initializes a new instance of the <see cref="MailMessagesDataLoader"/> class.
		/// </summary>
		/// <param name="mailAccount">The mail account.</param>
		/// <param name="folderId">The folder identifier.</param>
		/// <param name="sortQuery">The sort query.</param>
		/// <param name="filterQuery">The filter query.</param>
		/// <param name="searchOptions">The search options.</param>
		public MailMessagesDataLoader(IMailAccount mailAccount, int folderId,
			IQuery<IMailMessageSummaryLight> sortQuery, IQuery<IMailMessageSummaryLight> filterQuery, SearchOptions searchOptions,
			IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory, IMailMessageSummaryViewModelComparerFactory comparerFactory)
		{
			// filterQuery must be a Query<IMailMessageSummaryLight>, because the folder and
			// sent-message clauses below are added to the caller's own instance.
			this.folderId = folderId;
			this.sortQuery = sortQuery;
			this.filterQuery = filterQuery;
			this.searchOptions = searchOptions;
			this.mailMessageSummaryViewModelFactory = mailMessageSummaryViewModelFactory;
			// The comparer is built from sortQuery, so in-memory ordering follows the same sort as
			// the stored query.
			this.comparer = comparerFactory.GetComparer<IMailMessageSummaryLight>(sortQuery);
			this.mailAccount = mailAccount;

            //Show only the messages of the folder.
            (filterQuery as Query<IMailMessageSummaryLight>).Where(m => m.FolderId == folderId);

            //Ignore sent messages.
            (filterQuery as Query<IMailMessageSummaryLight>).Where(m => !m.CombinedFlags.HasFlag(MailMessageFlags.Sent));

            // Translated only after the two clauses are added, so FilterFunc also excludes other
            // folders and sent messages.
            filterFunc = new FilterTranslator().Translate<IMailMessageSummaryLight>(filterQuery);
		}

		/// <summary>
		/// Gets the mail messages' view models' comparer that applies current sort.
		/// </summary>
		public IComparer<MailMessageSummaryViewModel> Comparer => comparer;

		/// <summary>
		/// Gets a function which applies the current filter(s) to mail message summaries.
		/// </summary>
		public Func<IMailMessageSummaryLight, bool> FilterFunc => filterFunc;

		/// <summary>
		/// Gets a function which applies the search criteria to mail message summaries.
		/// </summary>
		public Func<IMailMessageSummaryLight, bool> SearchFunc
		{
			get
			{
				// A null or empty search text matches every message; otherwise each message is
				// checked against the account search one at a time.
				bool SearchWithinResults(IMailMessageSummaryLight summary)
				{
					var isMatch = true;
					if (!string.IsNullOrEmpty(searchOptions.SearchText))
					{
						isMatch = mailAccount.Search.SatisfiesSearch(summary.Id, searchOptions);
					}

					return isMatch;
				}

				return SearchWithinResults;
			}
		}

		/// <summary>
		/// Loads this instance consuming necessary endponts to carry out sort filter and bring back items that should
		/// be in virtualized in memory set.
		/// </summary>
		public async Task<IEnumerable<MailMessageSummaryViewModel>> Load()
		{
			// Stays empty if the folder no longer exists on the account.
			var mailMessages = Enumerable.Empty<MailMessageSummaryViewModel>();

			var currentFolder = mailAccount.Folders.GetFolder(folderId);

			if (currentFolder != null)
			{
				// One query carries both the filter clauses and the sort, so storage returns the
				// folder's messages already filtered and sorted.
				var query = filterQuery.Union(sortQuery);

				var filteredMessages = mailAccount.MailMessages.GetMailMessageSummariesLight(query);
				
				IEnumerable<IMailMessageSummaryLight> searchedMessages = filteredMessages;
				if (!string.IsNullOrWhiteSpace(searchOptions.SearchText))
				{
					var messagesIdsMeetingSearchCriteria = await mailAccount.Search.SearchEmailsAsync(searchOptions);
					// The Where runs lazily, so the id check happens only when the factory
					// enumerates the messages.
					searchedMessages = filteredMessages.Where(m => messagesIdsMeetingSearchCriteria.Contains(m.Id));
				}

				mailMessages = mailMessageSummaryViewModelFactory.Create(mailAccount, searchedMessages, searchOptions, currentFolder);
			}

			return mailMessages;
		}

		/// <summary>
		/// Loads this specified items by identifier.
		/// </summary>
		/// <param name="ids">The identifier(s) of mail messages to load.</param>
		public IEnumerable<MailMessageSummaryViewModel> LoadItems(IEnumerable<int> ids)
		{
			var messageSummaries = Enumerable.Empty<MailMessageSummaryViewModel>();

			var currentFolder = mailAccount.Folders.GetFolder(folderId);

			if (currentFolder != null)
			{
				// The id clause goes on a new Query built from filterQuery, not on filterQuery
				// itself.
				var query = new Query<IMailMessageSummaryLight>(filterQuery);

				query.Where(m => ids.Contains(m.Id));
				
				// SearchFunc is applied per item here, instead of the single bulk search that Load
				// runs.
				var items = mailAccount.MailMessages.GetMailMessageSummariesLight(query)
					.Where(m => SearchFunc(m));

				messageSummaries = mailMessageSummaryViewModelFactory.Create(mailAccount, items, searchOptions, currentFolder);
			}

			return messageSummaries;
		}
	}

}
