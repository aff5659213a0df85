using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Tests.Calendar;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    /// <summary>
    /// A conversation row of the mail list: what it shows of its messages (subject, senders,
    /// unread count), and which of its messages count towards it.
    /// </summary>
    public class MailThreadListItemTests
    {
        private static readonly Account Work = new Account(1, "work");

        private static readonly IComparer<MailMessageListItemViewModel> NewestFirst =
            Comparer<MailMessageListItemViewModel>.Create((x, y) => y.UtcDeliveryDate.CompareTo(x.UtcDeliveryDate));

        // Unread messages: the flags they start with change nothing, so the application is not told.
        private static MailMessageListItemViewModel Message(int id, string subject, string from, int day, IMailApplication application = null) =>
            new MailMessageListItemViewModelFactory(new TestLogger(), application, TitleDisplayMode.Senders).Create(new MailMessageSummary
            {
                Account = Work,
                Id = (ulong)id,
                Subject = subject,
                SenderCache = from,
                ToCache = "me@example.org",
                UtcDeliveryDate = new DateTime(2026, 12, day, 9, 0, 0, DateTimeKind.Utc),
                Size = 10,
                Importance = MailImportance.Normal,
                FolderId = 7,
            });

        [Fact]
        public void TheRowShowsItsNewestMessageAndCountsTheUnreadOnes()
        {
            var first = Message(1, "Plans", "Ann <ann@example.org>", 1);
            var reply = Message(2, "Re: RE: Plans", "bob@example.org", 2);
            var answer = Message(3, "Re: Plans", "Ann <ann@example.org>", 3);

            var thread = new MailThreadListItemViewModelFactory(new TestLogger(), null, TitleDisplayMode.Senders, NewestFirst)
                .Create(new ListItemId(Work, 100), new[] { first, reply, answer });

            Assert.Equal("Plans", thread.Subject);
            Assert.Equal("Ann; bob@example.org", thread.SenderCache);
            Assert.Equal(thread.SenderCache, thread.Title);
            Assert.Equal(3, thread.UnreadCount);
            Assert.True(thread.Unread);
            Assert.Equal(30UL, thread.Size);
            Assert.Equal(answer.UtcDeliveryDate, thread.UtcDeliveryDate);
            Assert.Equal(new[] { answer, reply, first }, thread.AllMailMessages);

            thread.RemoveMessage(answer, out var wasCounted);

            Assert.True(wasCounted);
            Assert.Equal(2, thread.UnreadCount);
            Assert.Equal(2, thread.MessageCount);
            Assert.Equal(reply.UtcDeliveryDate, thread.UtcDeliveryDate);
        }

        /// <summary>
        /// A message of the row refreshed from the store (as the list does when the store reports it again) and then read:
        /// the row no longer counts it as unread.
        /// </summary>
        [Fact]
        public void AMessageRefreshedInItsThreadAndThenReadIsNoLongerCountedUnread()
        {
            var application = new CalendarDatasetEventListenerTests.Events<IMailApplication>(call => null).Object;
            var first = Message(1, "Plans", "Ann <ann@example.org>", 1, application);
            var reply = Message(2, "Re: Plans", "bob@example.org", 2, application);
            var thread = new MailThreadListItemViewModelFactory(new TestLogger(), application, TitleDisplayMode.Senders, NewestFirst)
                .Create(new ListItemId(Work, 100), new[] { first, reply });

            thread.UpdateMessage(new MailMessageSummary { Account = Work, Id = 2, Subject = "Re: Plans", SenderCache = "bob@example.org", FolderId = 7 }, true);
            reply.Unread = false;

            Assert.Equal(1, thread.UnreadCount);
        }

        /// <summary>
        /// A read message loaded into the list: its flags are what the store already holds, so the application is not told
        /// of a change.
        /// </summary>
        [Fact]
        public void ARowMadeForAReadMessageDoesNotReportAFlagChange()
        {
            var reported = new List<string>();
            var application = new CalendarDatasetEventListenerTests.Events<IMailApplication>(call =>
            {
                reported.Add(call.MethodName);
                return null;
            }).Object;

            var row = new MailMessageListItemViewModelFactory(new TestLogger(), application, TitleDisplayMode.Senders).Create(new MailMessageSummary
            {
                Account = Work,
                Id = 4,
                Subject = "Plans",
                SenderCache = "Ann <ann@example.org>",
                OriginalFlags = OfficeSuite.Mail.Common.Enums.MailMessageFlags.Seen,
                FolderId = 7,
            });

            Assert.False(row.Unread);
            Assert.DoesNotContain(nameof(IMailApplication.RaiseMessageFlagChanged), reported);
        }

        [Fact]
        public void AMessageOutsideTheQueryCountsOnlyAsAMessageOfTheThread()
        {
            var inFolder = Message(1, "Plans", "Ann <ann@example.org>", 1);
            var elsewhere = Message(2, "Re: Plans", "Bob <bob@example.org>", 2);
            var thread = new MailThreadListItemViewModelFactory(new TestLogger(), null, TitleDisplayMode.Senders, NewestFirst)
                .Create(new ListItemId(Work, 100), new[] { inFolder });

            thread.AddMessage(elsewhere, false);

            Assert.Equal(2, thread.MessageCount);
            Assert.Equal(1, thread.DependencyMessageCount);
            Assert.Equal(1, thread.UnreadCount);
            Assert.Equal("Ann", thread.SenderCache);
            Assert.False(elsewhere.BelongToQueryList);
            Assert.Equal(new MailListItemViewModel[] { inFolder }, thread.MailMessages);
        }
    }
}
