/*
 * Adds two lookups to the mail address repository: a match on both address and name, and a text
 * search. Both return a list, so a lookup can yield several rows or none.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.RepositoryInterfaces;

public interface IMailAddressRepository : IDataRepository<MailAddress, MailAddressColumn>
{
   IReadOnlyList<MailAddress> FindByAddressAndName(string address, string name);

   IReadOnlyList<MailAddress> Search(string searchText);
}
