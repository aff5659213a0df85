/*
 * Extension methods that either clear an entity's sync state to version zero with no flags, or add
 * flags while raising its local version by one.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;

public static class SynchronizableEntityExtensions
{
    public static void ResetSyncStatus(this ISynchronizableEntity synchronizableEntity)
    {
        synchronizableEntity.LocalVersion = 0L;
        synchronizableEntity.SyncFlag = SyncFlag.None;
    }

    public static void UpdateIncrementally(this ISynchronizableEntity s, SyncFlag syncFlag)
    {
        // OR keeps any flags already set, so within this class only ResetSyncStatus clears them.
        s.SyncFlag |= syncFlag;
        s.LocalVersion++;
    }
}
