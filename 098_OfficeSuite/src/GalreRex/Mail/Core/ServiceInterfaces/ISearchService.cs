/*
 * Declares email search: an async query returning integer ids, plus a synchronous check of one
 * message id against the same options.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.ServiceInterfaces
{
    public interface ISearchService
    {
        Task<IEnumerable<int>> SearchEmailsAsync(SearchOptions searchOptions);
        bool SatisfiesSearch(int messageId, SearchOptions searchOptions);
    }
}
