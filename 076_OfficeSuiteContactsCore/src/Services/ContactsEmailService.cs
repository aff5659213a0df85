/*
 * Answers contact lookups by passing the query text to a prefix search on display name or email,
 * and returns the minimal contact records as they come. The query type only carries that text.
 */
using System.Collections.Generic;
using OfficeSuite.Contacts.Core.Services;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;

namespace OfficeSuite.Contacts.Core.Services;

internal class ContactsEmailService : IContactsEmailService
{
    private readonly IContactsAccountDbContext dbContext;

    public ContactsEmailService(IContactsAccountDbContext dbContext)
    {
        this.dbContext = dbContext;
    }

    public IEnumerable<ContactMinData> Search(ContactsEmailLightQuery query)
    {
        // The text is passed on as given, with no trimming or empty check here.
        var contactsMinData = dbContext.ContactsMinData.FindByDisplayNameOrEmailStartingWith(query.Text);

        return contactsMinData;
    }
}

public class ContactsEmailLightQuery
{
    public ContactsEmailLightQuery(string text)
    {
        Text = text;
    }
    public string Text { get; }
}
