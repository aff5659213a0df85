namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Common interface for all account folder structures.
    /// </summary>
    public interface IFolderStructure
    {
        /// <summary>
        /// Makes sure local folders exist on the server.
        /// </summary>
        void EnsureLocalFolders();

        /// <summary>
        /// Makes sure special folders exist on the server.
        /// </summary>
        void EnsureSpecialFolders();
    }
}
