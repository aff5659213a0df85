/*
 * Saves a set of email addresses into the address book of the given account.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Storage.Interfaces;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IAddressBookService
    {
        void SaveMailAddresses(Account account, IEnumerable<IEmailAddress> addressesToSave);
    }
}
