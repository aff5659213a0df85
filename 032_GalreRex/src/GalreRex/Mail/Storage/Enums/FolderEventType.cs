/*
 * Names folder change kinds: deleted, created or updated, with None as zero.
 */
#nullable disable

namespace OfficeSuite.Mail.Storage.Enums;

public enum FolderEventType
{
   None = 0,
   Deleted,
   Created,
   Updated
}
