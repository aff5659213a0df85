/*
 * Names storage kinds for summaries, addresses, part headers and part bodies, with None as zero.
 */
#nullable disable

namespace OfficeSuite.Mail.Storage.Enums;

public enum StorageType
{
   None = 0,
   MailMessageSummary,
   MailMessageAddress,
   MailMessagePartHeader,
   MailMessagePartBody
}
