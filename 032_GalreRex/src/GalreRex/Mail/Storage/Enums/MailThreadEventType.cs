/*
 * Names thread change kinds: deleted, created or updated, with None as zero.
 */
#nullable disable

namespace OfficeSuite.Mail.Storage.Enums;

public enum MailThreadEventType
{
   None = 0,
   Deleted,
   Created,
   Updated
}
