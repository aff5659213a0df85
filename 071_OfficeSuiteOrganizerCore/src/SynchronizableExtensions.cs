using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Organizer.Core;

public static class SynchronizableExtensions
{
    public static SyncFlag GetCleanSyncFlag<T>(this T entity) where T : ISynchronizableEntity, IHasRemoteId
    {
        SyncFlag syncFlag;
        // SyncSkip wins over everything else; an entity with a remote id is on the server already,
        // so it is sent as removed or updated, never created again.
        if (entity.SyncFlag.HasFlag(SyncFlag.SyncSkip))
        {
            syncFlag = SyncFlag.SyncSkip;
        }
        else if (entity.RemoteId != null)
        {
            syncFlag = (entity.SyncFlag & SyncFlag.Removed) | SyncFlag.Updated;
        }
        else if (entity.SyncFlag.HasFlag(SyncFlag.SendToServer))
        {
            syncFlag = SyncFlag.SendToServer;
        }
        else
        {
            syncFlag = entity.SyncFlag;
        }

        return syncFlag;
    }
}
