/*
 * Looks up server settings for an email account by the domain part of its address.
 * GetHostDataMatch lower-cases the address, parses it with MailAddress to get the host, asks the
 * mail and calendar host services for matches and keeps the first of each. It combines them into
 * an AccountHostData, which is cached per address. HasCalendarHostDataMatch goes through that same
 * cache. GetContactsHostDataMatch takes a host rather than an address and queries the contacts
 * service on every call without caching.
 */
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Mail.Core.DataTransfer;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Setup;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

namespace OfficeSuite.Organizer.App.Setup
{
    public class AccountHostDataProvider : IAccountHostDataProvider
    {
        private readonly IMailHostDataService mailHostDataService;
        private readonly ICalendarHostDataService calendarHostDataService;
        private readonly IContactsHostDataService contactsHostDataService;

        /// <summary>
        /// Cache keyed by the lower-cased address; entries are added but never removed, so each
        /// address is resolved against the services at most once per provider instance.
        /// </summary>
        private readonly IDictionary<string, AccountHostData> hostDataMatches = new Dictionary<string, AccountHostData>();

        public AccountHostDataProvider(
            IMailHostDataService mailHostDataService,
            ICalendarHostDataService calendarHostDataService,
            IContactsHostDataService contactsHostDataService)
        {
            this.mailHostDataService = mailHostDataService;
            this.calendarHostDataService = calendarHostDataService;
            this.contactsHostDataService = contactsHostDataService;
        }

        public AccountHostData GetHostDataMatch(string email)
        {
            email = email.ToLowerInvariant();

            if (!hostDataMatches.TryGetValue(email, out var hostDataMatch))
            {
                // MailAddress throws a FormatException for a malformed address, so nothing is
                // cached and the exception reaches the caller.
                var mailAddress = new MailAddress(email);
                var host = mailAddress.Host;

                // FirstOrDefault yields null when a service has no match for the host, so
                // AccountHostData may hold null parts; such a result is cached too and is not
                // retried later.
                var mailHostDataMatch = mailHostDataService.GetMailHostDataMatches(host).FirstOrDefault();
                var calendarHostDataMatch = calendarHostDataService.GetHostDataMatches(host).FirstOrDefault();

                hostDataMatches[email] = hostDataMatch = new AccountHostData(mailHostDataMatch, calendarHostDataMatch);
            }

            return hostDataMatch;
        }

        public ContactsHostData GetContactsHostDataMatch(string host)
        {
            // Returns null when no contacts match exists; unlike the mail and calendar lookups
            // this result is not cached.
            return contactsHostDataService.GetHostDataMatches(host).FirstOrDefault();
        }
		
		public bool HasCalendarHostDataMatch(string email)
		{
			// True only when the calendar service matched the address's domain; the call fills the
			// shared cache if the address is new.
			return GetHostDataMatch(email).CalendarHostData != null;
		}
    }
}
