using System;
using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Groups;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    /// <summary>
    /// The mail list's sorting and grouping by read state: the comparers that the list's data manager chains, with
    /// its fixed tie-breakers, and the unread/read groups that head the grouped list.
    /// </summary>
    public class MailListSortingTests
    {
        private static MailMessageSummaryLight Message(int id, MailMessageFlags flags, DateTime delivered) =>
            new MailMessageSummaryLight { Id = id, OriginalFlags = flags, UtcDeliveryDate = delivered };

        [Fact]
        public void SortingByReadState_PutsUnreadMessagesFirst_TheNewestFirstAmongEqualOnes_AndTheGroupRowAheadOfItsMessages()
        {
            var grouping = new UnreadGrouping();
            var oldUnread = Message(1, MailMessageFlags.None, new DateTime(2024, 3, 1, 8, 0, 0, DateTimeKind.Utc));
            var newUnread = Message(2, MailMessageFlags.Flagged, new DateTime(2024, 3, 2, 8, 0, 0, DateTimeKind.Utc));
            var read = Message(3, MailMessageFlags.Seen, new DateTime(2024, 3, 3, 8, 0, 0, DateTimeKind.Utc));
            var unreadGroup = grouping.Get(oldUnread);
            var list = new List<MailMessageSummaryLight> { read, oldUnread, unreadGroup, newUnread };

            list.Sort(new CompositeUnreadComparer(SortDirection.Ascending));

            Assert.Equal(new MailMessageSummaryLight[] { unreadGroup, newUnread, oldUnread, read }, list);
        }

        [Fact]
        public void TheUnreadGrouping_PutsAMessageInTheGroupOfItsSeenFlag()
        {
            var grouping = new UnreadGrouping();
            var unread = Message(1, MailMessageFlags.Answered, DateTime.UtcNow);
            var read = Message(2, MailMessageFlags.Seen | MailMessageFlags.Answered, DateTime.UtcNow);

            var unreadGroup = grouping.Get(unread);
            var readGroup = grouping.Get(read);

            Assert.NotSame(unreadGroup, readGroup);
            Assert.Same(unreadGroup, grouping.Get(Message(3, MailMessageFlags.None, DateTime.UtcNow)));
            Assert.False(unreadGroup.CombinedFlags.HasFlag(MailMessageFlags.Seen));
            Assert.True(readGroup.Contains(read));
        }

        [Fact]
        public void TheSenderGrouping_PutsSendersThatDifferOnlyInCaseInOneGroup()
        {
            var grouping = new FromGrouping();
            var first = new MailMessageSummaryLight { Id = 1, SenderCache = "Ann Lee <ann@example.org>" };
            var second = new MailMessageSummaryLight { Id = 2, SenderCache = "ann lee <ANN@example.org>" };

            FromGroup group = grouping.Get(first);

            Assert.Same(group, grouping.Get(second));
            Assert.True(group.Contains(second));
        }
    }
}
