using MiraLor.Controls.Dialogs.Login.Bag;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage
{
    /// <summary>
    /// Keeps the list of recently used local folders.
    /// </summary>
    public interface IRecentFoldersStorage
    {
        /// <summary>
        /// Remove folder from recent folders.
        /// </summary>
        void RemoveFolder(string path);

        /// <summary>
        /// Adds folder to recent folders list.
        /// </summary>
        void AddOrUpdateRecentFolder(string path);

        /// <summary>
        /// Gets the recent folders.
        /// </summary>
        LocalFoldersHolder GetFolders();

        /// <summary>
        /// Prepares storage for the given user; the returned string comes from that user.
        /// </summary>
        string Prepare(User user);
    }
}
