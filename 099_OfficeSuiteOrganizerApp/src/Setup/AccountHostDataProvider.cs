/*
 * Looks up known host settings for an account's mail domain. It combines the first mail match and
 * the first calendar match for an address and caches that pair per lower-cased address. Contacts
 * matches are looked up by host, without caching.
 */
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Setup;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

namespace OfficeSuite.Organizer.App.Setup;

public class AccountHostDataProvider : IAccountHostDataProvider
{
    private readonly IMailHostDataService mailHostDataService;
    private readonly ICalendarHostDataService calendarHostDataService;
    private readonly IContactsHostDataService contactsHostDataService;
    /// <summary>
    /// Keyed by lower-cased address; an entry may hold null parts when a service found no match,
    /// and it is reused all the same.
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
        // Lower-casing first makes differently cased spellings of one address share a single cache
        // entry.
        email = email.ToLowerInvariant();

        if (!hostDataMatches.TryGetValue(email, out var data))
        {
            // Address text that MailAddress cannot parse makes it throw before anything is cached.
            var host = $"{new MailAddress(email).Host}";

            var mailHostData = mailHostDataService.GetMailHostDataMatches(host).FirstOrDefault();
            var calendarHostData = calendarHostDataService.GetHostDataMatches(host).FirstOrDefault();

            hostDataMatches[email] = data = new AccountHostData(mailHostData, calendarHostData);
        }
        
        return data;
    }

    public Contacts.Common.DataTransfer.ContactsHostData GetContactsHostDataMatch(string host)
    {
        return contactsHostDataService.GetHostDataMatches(host).FirstOrDefault();
    }

    public bool HasCalendarHostDataMatch(string email)
    {
        // Goes through the cache, so calling it also fills the cache for that address.
        return GetHostDataMatch(email).CalendarHostData != null;
    }
}
