/*
 * Builds a message-summary query from the selected filter columns; when Columns is null or has
 * neither flag, the query has no conditions, and each set flag adds one Where call.
 */
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Core
{
	public class FilterOptions
	{
		public FilterColumns? Columns { get; set; }

		public IQuery<IMailMessageSummaryLight> ToQuery()
		{
            Query<IMailMessageSummaryLight> query = new Query<IMailMessageSummaryLight>();

            if (Columns != null)
            {
                if (Columns.Value.HasFlag(FilterColumns.IsUnread))
                {
                    // Unread means the Seen flag is absent from the combined flags.
                    query.Where(m => m.CombinedFlags.HasFlag(MailMessageFlags.Seen) == false);
                }

                if (Columns.Value.HasFlag(FilterColumns.IsFlagged))
                {
                    query.Where(m => m.CombinedFlags.HasFlag(MailMessageFlags.Flagged));
                }
            }

            return query;
		}
	}
}
