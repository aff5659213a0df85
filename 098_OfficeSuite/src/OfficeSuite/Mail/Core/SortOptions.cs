/*
 * Turns a chosen message sort field and direction into an ordered query over light mail message
 * summaries. The constructor fixes both settings, and ToQuery reads them on each call to build a
 * fresh query whose primary key is picked by a switch on the sort type. Text keys are lowercased,
 * and flag-based keys compare booleans taken from CombinedFlags. Every sort type other than
 * DateReceived also gets delivery date, newest first, as a secondary order.
 */
using System;
using System.Linq.Expressions;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Mail.Core
{
    public class SortOptions
    {
        /// <summary>
        /// Both settings are assigned only by the constructor, so an instance keeps one sort for
        /// its whole lifetime.
        /// </summary>
        public SortDirection SortDirection { get; private set; }
        public MailMessagesSortType SortType { get; private set; }

        public SortOptions(MailMessagesSortType sortType, SortDirection sortDirection)
        {
            this.SortType = sortType;
            this.SortDirection = sortDirection;
        }

        /// <summary>
        /// Builds a new query on each call and caches nothing, so repeated calls share no state
        /// between their results.
        /// </summary>
        public IQuery<IMailMessageSummaryLight> ToQuery()
        {
            // Starting value kept when SortType matches no case below; the result then carries
            // only the secondary delivery date order.
            OrderedQuery<IMailMessageSummaryLight> query = new OrderedQuery<IMailMessageSummaryLight>();

            switch (SortType)
            {
                // DateReceived and DateSent share this branch, so both order by UtcDeliveryDate
                // and no separate sent date is used.
                case MailMessagesSortType.DateReceived:
                case MailMessagesSortType.DateSent:
                    if (SortDirection == SortDirection.Ascending)
                    {
                        query = new Query<IMailMessageSummaryLight>().OrderBy(x => x.UtcDeliveryDate);
                    }
                    else
                    {
                        query = new Query<IMailMessageSummaryLight>().OrderByDescending(x => x.UtcDeliveryDate);
                    }
                    break;
                case MailMessagesSortType.Subject:
                    if (SortDirection == SortDirection.Ascending)
                    {
                        // Lowercasing makes the order ignore case, so "apple" and "Apple" sort
                        // together rather than by character code.
                        query = new Query<IMailMessageSummaryLight>().OrderBy(x => x.Subject.ToLower());
                    }
                    else
                    {
                        query = new Query<IMailMessageSummaryLight>().OrderByDescending(x =>
                            x.Subject.ToLower());
                    }
                    break;
                case MailMessagesSortType.From:
                    if (SortDirection == SortDirection.Ascending)
                    {
                        // Sender and recipient orders use the SenderCache and ToCache text,
                        // lowercased for the same case-insensitive comparison.
                        query = new Query<IMailMessageSummaryLight>().OrderBy(x => x.SenderCache.ToLower());
                    }
                    else
                    {
                        query = new Query<IMailMessageSummaryLight>().OrderByDescending(x =>
                            x.SenderCache.ToLower());
                    }
                    break;
                case MailMessagesSortType.To:
                    if (SortDirection == SortDirection.Ascending)
                    {
                        query = new Query<IMailMessageSummaryLight>().OrderBy(x => x.ToCache.ToLower());
                    }
                    else
                    {
                        query = new Query<IMailMessageSummaryLight>().OrderByDescending(x => x.ToCache.ToLower());
                    }
                    break;
                case MailMessagesSortType.HasAttachments:
                    if (SortDirection == SortDirection.Ascending)
                    {
                        // Booleans order false before true, so ascending lists messages without
                        // attachments first.
                        query = new Query<IMailMessageSummaryLight>().OrderBy(x => x.HasAttachments);
                    }
                    else
                    {
                        query = new Query<IMailMessageSummaryLight>().OrderByDescending(x => x.HasAttachments);
                    }
                    break;
                // Size and Importance order by their raw values, so ascending starts from the
                // smallest value.
                case MailMessagesSortType.Size:
                    if (SortDirection == SortDirection.Ascending)
                    {
                        query = new Query<IMailMessageSummaryLight>().OrderBy(x => x.Size);
                    }
                    else
                    {
                        query = new Query<IMailMessageSummaryLight>().OrderByDescending(x => x.Size);
                    }
                    break;
                case MailMessagesSortType.Importance:
                    if (SortDirection == SortDirection.Ascending)
                    {
                        query = new Query<IMailMessageSummaryLight>().OrderBy(x => x.Importance);
                    }
                    else
                    {
                        query = new Query<IMailMessageSummaryLight>().OrderByDescending(x => x.Importance);
                    }
                    break;
                case MailMessagesSortType.IsDraft:
                  if (SortDirection == SortDirection.Ascending)
                  {
                    // The key is whether the Draft bit is set in CombinedFlags; ascending puts
                    // non-drafts first because false precedes true.
                    query = new Query<IMailMessageSummaryLight>().OrderBy(x =>
                        x.CombinedFlags.HasFlag(Common.Enums.MailMessageFlags
                          .Draft));
                  }
                  else
                  {
                    query = new Query<IMailMessageSummaryLight>().OrderByDescending(x =>
                        x.CombinedFlags.HasFlag(Common.Enums.MailMessageFlags
                          .Draft));
                  }
                  break;
                case MailMessagesSortType.IsFlagged:
                  if (SortDirection == SortDirection.Ascending)
                  {
                    query = new Query<IMailMessageSummaryLight>().OrderBy(x =>
                        x.CombinedFlags.HasFlag(Common.Enums.MailMessageFlags
                          .Flagged));
                  }
                  else
                  {
                    query = new Query<IMailMessageSummaryLight>().OrderByDescending(x =>
                        x.CombinedFlags.HasFlag(Common.Enums.MailMessageFlags
                          .Flagged));
                  }
                  break;
                case MailMessagesSortType.IsUnread:
                  if (SortDirection == SortDirection.Ascending)
                  {
                    // The key is negated: an unread message gives HasFlag true, and == false turns
                    // that into false, which sorts first, so ascending lists unread messages
                    // before read ones.
                    query = new Query<IMailMessageSummaryLight>().OrderBy(x =>
                        x.CombinedFlags.HasFlag(Common.Enums.MailMessageFlags
                          .IsUnread)
                        == false);
                  }
                  else
                  {
                    query = new Query<IMailMessageSummaryLight>().OrderByDescending(x =>
                        x.CombinedFlags.HasFlag(Common.Enums.MailMessageFlags
                          .IsUnread)
                        == false);
                  }
                  break;
            }

            // All sort types except DateReceived get delivery date, newest first, as a secondary
            // order, so messages with equal subjects, sizes or flags are listed newest first;
            // DateReceived skips it because its primary key is already UtcDeliveryDate.
            if (query != null
                && SortType != MailMessagesSortType.DateReceived)
            {
                query.ThenByDescending(x => x.UtcDeliveryDate);
            }

            return query;
        }
    }
}
