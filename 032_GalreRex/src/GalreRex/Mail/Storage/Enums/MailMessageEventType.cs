/*
 * Names message change kinds: deleted, created or updated, with None as zero.
 */
#nullable disable

namespace OfficeSuite.Mail.Storage.Enums;

public enum MailMessageEventType
{
   None = 0,
   Deleted,
   Created,
   Updated
}
