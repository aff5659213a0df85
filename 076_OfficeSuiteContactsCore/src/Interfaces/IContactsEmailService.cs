/*
 * Searches contacts by email with a light query and returns minimal contact data for each match.
 */
using System.Collections.Generic;

using OfficeSuite.Contacts.Core.Services;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsEmailService
{
    IEnumerable<ContactMinData> Search(ContactsEmailLightQuery query);
}
