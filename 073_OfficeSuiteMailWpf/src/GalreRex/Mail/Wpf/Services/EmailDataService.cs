/*
 * Searches saved mail addresses across every account in parallel and merges the hits into one
 * sorted result. Each account's search runs in its own task with the same text, display name and
 * address columns and logical operator, and the results are wrapped in view models tagged with
 * their account. The calling thread blocks until all tasks finish, then returns the set ordered by
 * a comparer built from the search text.
 */
namespace GalreRex.Mail.Wpf.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Mail.Core;
    using Mail.Core.Enums;
    using Organizer.Common.Enums;
    using Organizer.Core;
    using Organizer.Core.Comparers;
    using Organizer.Core.Interfaces;
    using Organizer.Core.ServiceInterfaces;
    using Organizer.Wpf.ViewModels;
    using Storage.Entities;

    /// <summary>
    /// Service for fetching email related data.
    /// </summary>
    public class EmailDataService : IEmailDataService
    {
        #region Fields

        private readonly IMailApplication emailApplication;
        private readonly object syncRoot = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailDataService"/> class.
        /// </summary>
        /// <param name="emailApplication">The email application.</param>
        public EmailDataService(IMailApplication emailApplication)
        {
            this.emailApplication = emailApplication;
        }

        #endregion

        #region IEmailDataService Members

        /// <summary>
        /// Gets all the <see cref="IEmailAddress"/> for the specified search text and search option.
        /// </summary>
        /// <param name="searchText">The search text.</param>
        /// <param name="logicalOperator">The logical operator.</param>
        public IEnumerable<IEmailAddress> GetEmailAddresses(string searchText, LogicalOperator logicalOperator)
        {
            var tasks = new List<Task>();
            // The comparer orders results using the search text; any element it ranks equal to one
            // already present is dropped, which merges duplicates across accounts.
            var filteredAllMatchedAddresses = new SortedSet<IEmailAddress>(new EmailAddressComparer(searchText));

            foreach (var account in this.emailApplication.Accounts)
            {
                // Declared inside the loop so each task captures its own account.
                var mailAccount = this.emailApplication.GetMailAccount(account);

                tasks.Add(Task.Factory.StartNew(() =>
            {
                var criteria = new SearchOptions
                {
                    SearchText = searchText,
                    Columns = SearchColumns.DisplayName | SearchColumns.Address,
                    LogicalOperator = logicalOperator
                };

                // The Select is deferred and runs inside the lock during UnionWith.
                var matchedAddresses = mailAccount.SearchMailAddresses(criteria).Select(
                       address => new EmailAddressViewModel(
                           address.Name,
                           address.Address,
                           address.Id,
                           mailAccount.Account));

                // SortedSet is not thread-safe, so the tasks merge their results one at a time.
                lock (syncRoot)
                {
                    filteredAllMatchedAddresses.UnionWith(matchedAddresses);
                }
            }));
            }

            // Blocks the caller; with no accounts it returns immediately and an empty set is
            // returned, and a failed search surfaces as an AggregateException here.
            Task.WaitAll(tasks.ToArray());

            return filteredAllMatchedAddresses;
        }

        #endregion
    }
}
