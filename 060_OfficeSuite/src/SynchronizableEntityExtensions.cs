/*
 * Tracks local change state on synchronizable entities. Resetting clears all flags and zeroes
 * LocalVersion, while adding or removing a flag raises LocalVersion by one on every call, even
 * when the flags are unchanged: two UpdateIncrementally calls starting from zero give version 2.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;


public static class SynchronizableEntityExtensions
{
   #region Public Methods

   public static void ResetSyncStatus(this ISynchronizableEntity synchronizableEntity)
   {
      synchronizableEntity.LocalVersion = 0;
      synchronizableEntity.SyncFlag = SyncFlag.None;
   }

   public static void UpdateIncrementally(this ISynchronizableEntity s, SyncFlag syncFlag)
   {
      s.SyncFlag |= syncFlag;
      s.LocalVersion++;
   }

   public static void RemoveFlag(this ISynchronizableEntity s, SyncFlag syncFlag)
   {
      s.SyncFlag &= ~syncFlag;
      s.LocalVersion++;
   }

   #endregion Public Methods
}
