/*
 * Maps one PST contact read through XstReader to a contacts storage Contact entity.
 */
using OfficeSuite.Contacts.Storage.Entities;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst
{
    internal interface IImportPstContactFactory
    {
        Contact Create(PstContact pstContact);
    }
}
