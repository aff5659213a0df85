/*
 * Declares an IndexEntity subclass adding no members; everything comes from IndexEntity.
 */
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.Entities;

public class ContactMailingAddressIndex : IndexEntity
{
}
