/*
 * Parses one vCard string into a sequence of zero or more Contact entities.
 */
using System.Collections.Generic;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsDeserializer
{
    IEnumerable<Contact> Deserialize(string vCardString);
}
