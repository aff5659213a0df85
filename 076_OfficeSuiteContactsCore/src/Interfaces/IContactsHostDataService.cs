/*
 * Returns the stored host data entries that match a given contacts host string.
 */
using System.Collections.Generic;

using OfficeSuite.Contacts.Common.DataTransfer;

namespace OfficeSuite.Contacts.Core.Interfaces
{
    public interface IContactsHostDataService
    {
        IEnumerable<ContactsHostData> GetHostDataMatches(string contactsHost);
    }
}
