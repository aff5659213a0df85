/*
 * Builds a Contact from a parsed VCard, its etag, its URL and the id of the folder that holds it.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.VCardParser;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IVCardToContactFactory
{
    Contact Create(VCard vCard, string etag, string vCardUrl, ulong folderId);
}
