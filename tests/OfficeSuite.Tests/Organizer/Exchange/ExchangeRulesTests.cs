using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.VCardParser.Types;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal;
using OfficeSuite.Organizer.Exchange.Contacts.Services.Contacts.Internal;
using OfficeSuite.Organizer.Exchange.EntityFactories;
using OfficeSuite.Organizer.Exchange.Helpers;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Exchange
{
    public class ExchangeRulesTests
    {
        private static ServiceRequestException RequestFailure(Exception inner) => new ServiceRequestException("The request failed.", inner);

        [Fact]
        public void Sensitivity_maps_to_the_classification_and_back()
        {
            Assert.Equal(ClassificationType.Public, Sensitivity.Personal.ToClassificationType());
            Assert.Equal(ClassificationType.None, Sensitivity.Normal.ToClassificationType());
            foreach (Sensitivity sensitivity in Enum.GetValues(typeof(Sensitivity)))
            {
                Assert.Equal(sensitivity, sensitivity.ToClassificationType().ToSensitivity());
            }
            Assert.Equal(Sensitivity.Normal, ((ClassificationType)99).ToSensitivity());
        }

        [Fact]
        public void Spooler_handles_network_failures_and_cancellations_but_not_server_errors()
        {
            Assert.True(ServiceExceptionHelper.IsSpoolerHandledException(RequestFailure(new WebException("down", WebExceptionStatus.ConnectFailure))));
            Assert.True(ServiceExceptionHelper.IsSpoolerHandledException(RequestFailure(new IOException("reset"))));
            Assert.True(ServiceExceptionHelper.IsSpoolerHandledException(new OperationCanceledException()));
            Assert.True(ServiceExceptionHelper.IsSpoolerHandledException(new CertificateValidationException(null, new Exception("untrusted"))));

            Assert.False(ServiceExceptionHelper.IsSpoolerHandledException(RequestFailure(new WebException("cancelled", WebExceptionStatus.RequestCanceled))));
            Assert.False(ServiceExceptionHelper.IsSpoolerHandledException(new ServiceResponseException((ServiceError)339, "stale")));
            Assert.False(ServiceExceptionHelper.IsSpoolerHandledException(new InvalidOperationException()));
        }

        [Fact]
        public void Certificate_failure_needs_a_trust_failure_with_an_authentication_error_inside()
        {
            var trustFailure = new WebException("trust", new AuthenticationException(), WebExceptionStatus.TrustFailure, null);
            Assert.True(ServiceExceptionHelper.IsCertificateValidationFailed(RequestFailure(trustFailure)));
            Assert.False(ServiceExceptionHelper.IsCertificateValidationFailed(RequestFailure(new WebException("trust", WebExceptionStatus.TrustFailure))));
            Assert.False(ServiceExceptionHelper.IsAuhtenticationFailed(RequestFailure(new WebException("timeout", WebExceptionStatus.Timeout))));
        }

        [Fact]
        public void Subscription_errors_are_the_invalid_and_not_found_codes()
        {
            Assert.True(ServiceExceptionHelper.IsSubscriptionError(new ServiceResponseException((ServiceError)371, "invalid")));
            Assert.True(ServiceExceptionHelper.IsSubscriptionError(new ServiceResponseException((ServiceError)104, "not found")));
            Assert.False(ServiceExceptionHelper.IsSubscriptionError(new ServiceResponseException((ServiceError)372, "out of date")));
        }

        [Fact]
        public void Crash_reports_leave_out_transient_network_noise_and_known_server_errors()
        {
            var reset = new SocketException((int)SocketError.ConnectionReset);
            Assert.True(ServiceExceptionHelper.IsIgnoredSentryException(RequestFailure(new WebException("reset", reset))));
            Assert.True(ServiceExceptionHelper.IsIgnoredSentryException(RequestFailure(new WebException("reset", new IOException("stream", reset)))));
            Assert.True(ServiceExceptionHelper.IsIgnoredSentryException(new WebException("timeout", WebExceptionStatus.Timeout)));
            Assert.True(ServiceExceptionHelper.IsIgnoredSentryException(new ServiceResponseException((ServiceError)455, "store unavailable")));

            Assert.False(ServiceExceptionHelper.IsIgnoredSentryException(RequestFailure(new WebException("refused", new SocketException((int)SocketError.ConnectionRefused)))));
            Assert.False(ServiceExceptionHelper.IsIgnoredSentryException(new ServiceResponseException((ServiceError)371, "invalid subscription")));
        }

        /// <summary>
        /// A forwarded occurrence is addressed on the server by its 1-based number in the series, worked out from its date.
        /// </summary>
        [Fact]
        public void An_occurrence_date_gives_its_number_in_the_series()
        {
            var calculator = new ExchangeOccurrenceNumberCalculator();
            var start = new DateTime(2026, 1, 1); // a Thursday

            Assert.Equal(1, calculator.CalculateOccurrenceNumber(start, new Recurrence.DailyPattern(start, 2), start));
            Assert.Equal(4, calculator.CalculateOccurrenceNumber(start, new Recurrence.DailyPattern(start, 2), new DateTime(2026, 1, 7)));
            // Tuesdays and Thursdays: 1 January, 6, 8, then 13 January is the fourth.
            var weekly = new Recurrence.WeeklyPattern(start, 1, DayOfTheWeek.Tuesday, DayOfTheWeek.Thursday);
            Assert.Equal(4, calculator.CalculateOccurrenceNumber(start, weekly, new DateTime(2026, 1, 13)));
            // Every second month: January, March, May, then July is the fourth.
            Assert.Equal(4, calculator.CalculateOccurrenceNumber(start, new Recurrence.MonthlyPattern(start, 2, 1), new DateTime(2026, 7, 1)));
        }

        /// <summary>
        /// A weekly rule with no first day of week counts as starting on Monday, and comparing it leaves it unset.
        /// </summary>
        [Fact]
        public void A_weekly_rule_with_no_first_day_of_week_compares_as_Monday_each_time()
        {
            var start = new DateTime(2026, 1, 5);
            var unset = new Recurrence.WeeklyPattern(start, 1, DayOfTheWeek.Monday);
            var monday = new Recurrence.WeeklyPattern(start, 1, DayOfTheWeek.Monday) { FirstDayOfWeek = DayOfWeek.Monday };
            var comparer = new RecurrenceComparer();

            Assert.True(comparer.Equals(unset, monday));
            Assert.True(comparer.Equals(unset, monday));
            Assert.False(unset.HasFirstDayOfWeek);
        }

        /// <summary>
        /// A yearly event whose rule names no month (as a PST import writes it) goes to the server on its start's month and day.
        /// </summary>
        [Fact]
        public void A_yearly_rule_without_a_month_repeats_on_the_start_date()
        {
            var start = new DateTime(2026, 5, 14, 9, 0, 0, DateTimeKind.Utc);
            var birthday = new OfficeSuite.Calendar.Storage.Entities.CalendarEvent
            {
                StartDate = start.Ticks, StartDateTimeZoneId = "UTC", EndDate = start.AddHours(1).Ticks, EndDateTimeZoneId = "UTC",
                Frequency = OfficeSuite.Calendar.Domain.RecurrenceFrequency.Yearly, RecurrenceInterval = 1,
            };

            var yearly = Assert.IsType<Recurrence.YearlyPattern>(new ExchangeRecurrenceFactory().Create(birthday));
            Assert.Equal((Month.May, 14), (yearly.Month, yearly.DayOfMonth));
        }

        /// <summary>
        /// A local contact written onto a server contact and read back keeps its names and e-mails; the server has three
        /// e-mail slots, so a fourth address is not sent, and a slot whose address was removed locally is cleared.
        /// </summary>
        [Fact]
        public void A_contact_written_to_the_server_form_reads_back_with_its_names_and_first_three_emails()
        {
            var local = new OfficeSuite.Contacts.Storage.Entities.Contact { FirstName = "Ann", LastName = "Lee", DisplayName = "Ann Lee" };
            foreach (var address in new[] { "a@example.org", "b@example.org", "c@example.org", "d@example.org" })
                local.Emails.Add(new OfficeSuite.Contacts.Storage.Entities.ContactEmail { Email = address });
            // The item as the server returns it: its id and change key, and its MIME content (a vCard) loaded with it.
            var remote = new Contact(new ExchangeService())
            {
                Id = new ItemId("remote-1") { ChangeKey = "v1" },
                MimeContent = new MimeContent("utf-8", System.Text.Encoding.UTF8.GetBytes("BEGIN:VCARD\r\nFN:Ann Lee\r\nEND:VCARD\r\n")),
            };

            new ExchangeContactUpdater().Update(remote, local);
            var read = new ExchangeContactFactory(new OfficeSuite.Contacts.Core.Services.ContactsComponentIdentifierService())
                .Create(new OfficeSuite.Organizer.Common.Data.Account(1, "account"), 7, remote, "cid");

            Assert.Equal(("Ann", "Lee", "remote-1", "v1", 7ul), (read.FirstName, read.LastName, read.RemoteId, read.RemoteVersionId, read.FolderId));
            Assert.Equal(new[] { "a@example.org", "b@example.org", "c@example.org" }, read.Emails.Select(e => e.Email));
            Assert.Contains("FN:Ann Lee", read.ContactCard.Content);

            local.Emails.Remove(local.Emails.Last());
            local.Emails.Remove(local.Emails.Last());
            new ExchangeContactUpdater().Update(remote, local);
            Assert.Equal(new[] { "a@example.org", "b@example.org" },
                new ExchangeContactFactory(new OfficeSuite.Contacts.Core.Services.ContactsComponentIdentifierService()).Create(new OfficeSuite.Organizer.Common.Data.Account(1, "account"), 7, remote).Emails.Select(e => e.Email));
        }
    }
}
