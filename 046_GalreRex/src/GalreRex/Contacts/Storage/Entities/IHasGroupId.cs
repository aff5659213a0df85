/*
 * Lets code read or set the owning group id on any entity that implements it.
 */
namespace OfficeSuite.Contacts.Storage.Entities
{
    public interface IHasGroupId
    {
        ulong GroupId { get; set; }
    }
}
