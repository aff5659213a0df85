using System.Collections.Generic;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// The filter settings for one query, fixed at construction.
    /// </summary>
    public class QueryOptions
    {
        public QueryOptions(Enums.FilterColumns filterColumns, IEnumerable<int> folderIds, IEnumerable<int> messageIds, IEnumerable<int> searchMessageIds)
        {
            this.Columns = filterColumns;
            this.FolderIds = folderIds;
            this.MessageIds = messageIds;
            this.SearchMessageIds = searchMessageIds;
        }

        /// <summary>
        /// None disables the unread and flagged conditions.
        /// </summary>
        public Enums.FilterColumns Columns { get; }

        /// <summary>
        /// The ids of the sources that will be included in the query.
        /// If the value is null or empty no filter is applied to that parameter.
        /// </summary>
        public IEnumerable<int> FolderIds { get; }

        /// <summary>
        /// Null or empty applies no message id filter.
        /// </summary>
        public IEnumerable<int> MessageIds { get; }

        /// <summary>
        /// Null applies no search filter. An empty list matches no message.
        /// </summary>
        public IEnumerable<int> SearchMessageIds { get; }
    }
}
