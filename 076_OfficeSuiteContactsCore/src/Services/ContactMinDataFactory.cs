/*
 * Builds a ContactMinData summary of a contact, tagged with the supplied account and id.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Core.Services;

public class ContactMinDataFactory
{
    public ContactMinData Create(Account account, Contact contact, ulong id)
    {
        return new ContactMinData
        {
            Account = account,
            Id = id,
            DisplayName = contact.DisplayName,
            Email = contact.Emails.FirstOrDefault()?.Email,
            FirstName = contact.FirstName,
            LastName = contact.LastName,
            FolderId = contact.FolderId
        };
    }
}
