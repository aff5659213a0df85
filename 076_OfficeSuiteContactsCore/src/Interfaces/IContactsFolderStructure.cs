using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Contacts.Core.Interfaces
{
    /// <summary>
    /// Creates the folders that a contacts account needs in its store.
    /// </summary>
    public interface IContactsFolderStructure : IFolderStructure
    {
    }
}
