/*
 * Kinds of folder change, with None as the default value 0, ahead of Deleted, Created and Updated.
 */
namespace OfficeSuite.Contacts.Storage.Enums
{
    public enum FolderEventType
    {
        None,
        Deleted,
        Created,
        Updated
    }
}
