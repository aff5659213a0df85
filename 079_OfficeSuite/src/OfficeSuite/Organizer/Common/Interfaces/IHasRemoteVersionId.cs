/*
 * Exposes a read-only RemoteVersionId string, with no settable counterpart declared.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasRemoteVersionId
    {
        string RemoteVersionId { get; }
    }
}
