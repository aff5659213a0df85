/*
 * Names the kinds of folder change: none, deleted, created or updated.
 */
namespace OfficeSuite.Calendar.Storage.Enums;

public enum FolderEventType
{
    None,
    Deleted,
    Created,
    Updated,
}
