/*
 * Looks up the remote item id map for an account item of the given type.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IRemoteItemIdMapProvider
    {
        RemoteItemIdMap GetRemoteItemIdMap(AccountItem accountItem, AccountItemType accountItemType);
    }
}
