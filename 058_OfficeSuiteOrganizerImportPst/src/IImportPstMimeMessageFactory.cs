/*
 * Builds a MimeKit MimeMessage from one PST message read through XstReader.
 */
using MimeKit;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst
{
    internal interface IImportPstMimeMessageFactory
    {
        MimeMessage Create(PstMessage pstMessage);
    }
}
