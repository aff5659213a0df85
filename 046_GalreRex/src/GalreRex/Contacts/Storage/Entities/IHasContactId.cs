/*
 * Lets code read or set the owning contact id on any entity that implements it.
 */
namespace OfficeSuite.Contacts.Storage.Entities
{
    public interface IHasContactId
    {
        ulong ContactId { get; set; }
    }
}
