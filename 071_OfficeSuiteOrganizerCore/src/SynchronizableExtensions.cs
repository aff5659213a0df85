using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Organizer.Core;

public static class SynchronizableExtensions
{
    public static SyncFlag GetCleanSyncFlag<T>(this T entity) where T : ISynchronizableEntity, IHasRemoteId
    {
        SyncFlag syncFlag;
        // SyncSkip wins over everything else, and an entity with a remote id otherwise resets to
        // SyncNone.
        if (entity.SyncFlag.HasFlag(SyncFlag.SyncSkip))
        {
            syncFlag = SyncFlag.SyncSkip;
        }
        else if (entity.RemoteId != null)
        {
            syncFlag = SyncFlag.None;
        }
        else if (entity.SyncFlag.HasFlag(SyncFlag.SendToServer))
        {
            syncFlag = SyncFlag.SendToServer;
        }
        else
        {
            syncFlag = SyncFlag.None;
        }

        return syncFlag;
    }
}
