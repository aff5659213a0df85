/*
 * Chooses whether server data overwrites local copies always or only unchanged ones.
 */
namespace OfficeSuite.Organizer.Core.Sync.Enums
{
    public enum SyncFromServerStrategy
    {
        Overwrite,
        OverwriteIfLocalCopyIsUnchanged
    }
}
