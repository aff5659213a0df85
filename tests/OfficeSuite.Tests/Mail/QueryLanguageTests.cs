using System;
using System.Linq;
using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Mail.QueryLanguage.Utils;
using Xunit;
using MailVisitor = OfficeSuite.Mail.QueryLanguage.Mail.SqlQueryVisitor;

namespace OfficeSuite.Tests.Mail
{
    public class QueryLanguageTests
    {
        private static SqlQueryVisitorResult Mail(string query)
        {
            var result = new MailVisitor().Visit(query);
            Assert.Empty(result.Errors);
            return result;
        }

        [Fact]
        public void MailSearchBecomesSqlAndKeywords()
        {
            var result = Mail("from:john subject:\"quarterly report\"");

            Assert.Equal("SELECT Id FROM MailMessageSummary WHERE Id IN (SELECT SummaryId FROM MailMessageSenderIndex WHERE MailMessageSenderIndex MATCH '\"john\"*')"
                + " AND Id IN (SELECT SummaryId FROM MailMessageSubjectIndex WHERE MailMessageSubjectIndex MATCH '\"quarterly report\"*')", result.Query);
            Assert.Equal(new[] { "john" }, result.Metadata.GetKeywords("From"));
            Assert.Equal(new[] { "from", "subject" }, result.Metadata.GetFields(false));
        }

        [Fact]
        public void BracketsOrAndImplicitAnd()
        {
            Assert.Equal("SELECT Id FROM MailMessageSummary WHERE (Id IN (SELECT SummaryId FROM MailMessageSenderIndex WHERE MailMessageSenderIndex MATCH '\"john\"*')"
                + " OR Id IN (SELECT SummaryId FROM MailMessageToIndex WHERE MailMessageToIndex MATCH '\"mary\"*')) AND AttachmentsCount > 0",
                Mail("(from:john OR to:mary) hasattachment:true").Query);
        }

        [Fact]
        public void SizesDatesAndNegation()
        {
            Assert.EndsWith("WHERE  NOT  ((OriginalFlags & 1) | ((ModifiedFlagsBits) & 1)) & ~((ModifiedFlagsBits & 0x7FFFFFFF) >> 16) != 0 AND Size>5242880",
                Mail("NOT read:yes AND messagesize>5mb").Query);
            Assert.EndsWith("WHERE Size BETWEEN 1048577 AND 5242880", Mail("messagesize:large").Query);
            Assert.EndsWith($"WHERE UtcDeliveryDate>={new DateTime(2024, 1, 1).ToUniversalTime().Ticks}", Mail("received>=2024").Query);
            Assert.EndsWith("WHERE Size>3072000000", Mail("messagesize>3000000kb").Query);

            // "received<thismonth" on 15 April, as the visitor joins the two steps: the range ends with 31 March.
            var (start, end) = QueryLanguageHelper.GetDateEnumPeriod(DateEnum.ThisMonth, new DateTime(2024, 4, 15, 10, 0, 0), new DateTime(2024, 4, 15), DayOfWeek.Monday);
            Assert.Equal(new DateTime(2024, 4, 1).AddTicks(-1), QueryLanguageHelper.AdjustPeriodToOperator(start, end, Period.Month, Operator.LessThan).endPeriod);
        }

        [Fact]
        public void MalformedQueriesAreRejected()
        {
            // A field with no value fails in the parser, a value that its field cannot take in the lexer.
            Assert.Contains("no viable alternative", new MailVisitor().Visit("from:").Errors.Single());
            Assert.Contains(new MailVisitor().Visit("hasflag:maybe").Errors, e => e.Contains("token recognition error"));
        }

        [Fact]
        public void CalendarAndContactsSearches()
        {
            var calendar = new OfficeSuite.Mail.QueryLanguage.Calendar.SqlQueryVisitor().Visit("location:office");
            var contacts = new OfficeSuite.Mail.QueryLanguage.Contacts.SqlQueryVisitor().Visit("mail:john");

            Assert.Equal("SELECT Id FROM CalendarEvent WHERE Id IN (SELECT EventId FROM CalendarEventLocationIndex WHERE CalendarEventLocationIndex MATCH '\"office\"*')", calendar.Query);
            Assert.Equal("SELECT Id FROM Contact WHERE Id IN (SELECT ContactId FROM ContactEmailIndex WHERE ContactEmailIndex MATCH '\"john\"*')", contacts.Query);
            Assert.Equal(new[] { "john" }, contacts.Metadata.GetKeywords("mail", "e-maillist"));
        }
    }
}
