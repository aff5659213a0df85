/*
 * Contract for searching contact emails by free text, returning rows with names and addresses.
 */
using OfficeSuite.Contacts.Storage.Entities;
using System.Collections.Generic;

namespace OfficeSuite.Contacts.Storage.Repositories
{
    public interface IContactsEmailLightRepository
    {
        IEnumerable<ContactEmailLight> Search(string text);
    }
}
