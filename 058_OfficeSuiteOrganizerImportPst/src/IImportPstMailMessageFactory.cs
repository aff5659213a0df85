/*
 * Maps one PST message read through XstReader to a mail storage MailMessageSummary.
 */
using OfficeSuite.Mail.Storage.Entities;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst
{
    internal interface IImportPstMailMessageFactory
    {
        MailMessageSummary Create(PstMessage pstMessage);
    }
}
