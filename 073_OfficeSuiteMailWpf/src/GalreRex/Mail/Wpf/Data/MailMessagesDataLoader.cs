/*
 * Loads the message summaries of one folder of a mail account as view models for a virtualized
 * list, applying a filter, a sort order and an optional text search. The constructor adds
 * conditions for the folder and for messages without the Deleted flag to the filter query, then
 * derives an in-memory filter delegate and a comparer from the queries. Load runs the filter and
 * sort queries together and keeps only the rows whose ids an asynchronous search returns.
 * LoadItems reloads the given ids and checks each one against the search. Both return an empty
 * sequence when the folder is not found.
 */
using System;
using System.Threading.Tasks;
using GalreRex.Mail.Storage.Data.Queries;
using GalreRex.Storage.Data;
using System.Collections.Generic;
using System.Linq;
using GalreRex.Organizer.Core.Interfaces;
using GalreRex.Organizer.Wpf.DataVirtualization;
using GalreRex.Storage.Data.Dal;
using GalreRex.Mail.Common.Enums;
using GalreRex.Organizer.Wpf.Core.Translators;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.DataVirtualization;
using GalreRex.Mail.Wpf.ViewModels;
using GalreRex.Mail.Core;
using GalreRex.Mail.Storage.Data;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Storage.Entities.Attachments;

namespace GalreRex.Mail.Wpf.Data
{
    public class MailMessagesDataLoader : IDataLoader<MailMessageSummaryViewModel, IMailMessageSummaryLight>
    {
        private readonly IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory;
        private readonly int folderId;
        private readonly IMailAccount mailAccount;
        private readonly IQuery<IMailMessageSummaryLight> sortQuery;
        private readonly IQuery<IMailMessageSummaryLight> filterQuery;
        private readonly SearchOptions searchOptions;
        private readonly IComparer<MailMessageSummaryViewModel> comparer;
        private readonly Func<IMailMessageSummaryLight, bool> filterFunc;

        public MailMessagesDataLoader(
            IMailAccount mailAccount,
            int folderId,
            IQuery<IMailMessageSummaryLight> sortQuery,
            IQuery<IMailMessageSummaryLight> filterQuery,
            SearchOptions searchOptions,
            IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
            IMailMessageSummaryViewModelComparerFactory comparerFactory)
        {
            this.folderId = folderId;
            this.sortQuery = sortQuery;
            this.filterQuery = filterQuery;
            this.searchOptions = searchOptions;
            this.mailMessageSummaryViewModelFactory = mailMessageSummaryViewModelFactory;
            // The comparer comes from the sort query. The factory casts it with as, so this field
            // is null if the translated comparer does not implement this view-model comparer type.
            this.comparer = comparerFactory.GetComparer<IMailMessageSummaryLight>(this.sortQuery);
            this.mailAccount = mailAccount;

            (filterQuery as Query<IMailMessageSummaryLight>).Where(m => m.FolderId == folderId);

            (filterQuery as Query<IMailMessageSummaryLight>).Where(m => (m.CombinedFlags.HasFlag(MailMessageFlags.Deleted) == false));

            // Translation happens after the two Where calls on the filter query.
            filterFunc = new FilterTranslator().Translate(filterQuery);
        }

        public IComparer<MailMessageSummaryViewModel> Comparer => comparer;

        public Func<IMailMessageSummaryLight, bool> FilterFunc => filterFunc;

        /// <summary>
        /// A new delegate is returned on each get. With empty search text every summary passes;
        /// otherwise each id is checked through the account's search. Unlike Load, which checks
        /// IsNullOrWhiteSpace, text made only of spaces still goes to SatisfiesSearch here.
        /// </summary>
        public Func<IMailMessageSummaryLight, bool> SearchFunc
        {
            get
            {
                return summary =>
                {
                    var matchesCriteria = true;
                    if (!String.IsNullOrEmpty(searchOptions.SearchText))
                    {
                        matchesCriteria = mailAccount.Search.SatisfiesSearch(summary.Id, this.searchOptions);
                    }
                    return matchesCriteria;
                };
            }
        }

        public async Task<IEnumerable<MailMessageSummaryViewModel>> Load()
        {
            IEnumerable<MailMessageSummaryViewModel> result = Enumerable.Empty<MailMessageSummaryViewModel>();

            // If the folder id no longer resolves, no query runs and the empty result is returned.
            var currentFolder = ((IFolderDataService<Folder>)mailAccount.Folders).GetFolder(folderId);

            if (currentFolder != null)
            {
                // Filter and sort are combined so that one storage call returns the folder's rows
                // already filtered and ordered.
                var combinedQuery = filterQuery.Union(sortQuery);
                var filteredMessages = mailAccount.MailMessages.GetMailMessageSummariesLight(combinedQuery);

                var searchMessages = filteredMessages;
                if (!string.IsNullOrWhiteSpace(searchOptions.SearchText))
                {
                    // The search runs once for the whole text and returns matching ids. Messages
                    // are then kept only when their id is in that set, which intersects the stored
                    // rows with the search hits.
                    Task<IEnumerable<int>> search = mailAccount.Search.SearchEmailsAsync(searchOptions);
                    IEnumerable<int> messagesIdsMeetingSearchCriteria = await search;
                    searchMessages =
                        filteredMessages.Where(
                            m => messagesIdsMeetingSearchCriteria.Contains(m.Id));
                }

                result = mailMessageSummaryViewModelFactory.Create(mailAccount, searchMessages, searchOptions, currentFolder);
            }

            return result;

        }

        public IEnumerable<MailMessageSummaryViewModel> LoadItems(IEnumerable<int> ids)
        {
            IEnumerable<MailMessageSummaryViewModel> result = Enumerable.Empty<MailMessageSummaryViewModel>();

            var currentFolder = ((IFolderDataService<Folder>)mailAccount.Folders).GetFolder(folderId);

            if (currentFolder != null)
            {
                // A new query is built from filterQuery and then given the id restriction. The
                // sort query is not added, so these rows come back without that ordering.
                var userFilterQuery = new Query<IMailMessageSummaryLight>(this.filterQuery);
                userFilterQuery.Where(m => ids.Contains(m.Id));
                var filteredMessages = mailAccount.MailMessages.GetMailMessageSummariesLight(userFilterQuery);

                // Here the search is checked message by message through SearchFunc, rather than by
                // one bulk search as in Load.
                var combinedSearchFilter = filteredMessages.Where(m => this.SearchFunc(m));

                result = mailMessageSummaryViewModelFactory.Create(mailAccount, combinedSearchFilter, searchOptions, currentFolder);
            }

            return result;
        }
    }
}
