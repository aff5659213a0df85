/*
 * Looks up a remote item id map by a numeric item id.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IAccountRemoteItemIdMapProvider
    {
        RemoteItemIdMap GetRemoteItemIdMap(ulong id);
    }
}
