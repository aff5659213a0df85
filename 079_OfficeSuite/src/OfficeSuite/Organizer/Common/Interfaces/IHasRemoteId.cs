/*
 * Adds a setter for RemoteId, hiding the read-only member of the base interface.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasRemoteId : IHasReadOnlyRemoteId
    {
        new string RemoteId { get; set; }
    }
}
