/*
 * A read-only remote id string, to which IHasRemoteId adds a setter.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasReadOnlyRemoteId
    {
        string RemoteId { get; }
    }
}
