/*
 * Bundles the three recent-file lists (local recents, cloud recents and cloud favorites) into one
 * object whose references are set once in the constructor and exposed through get-only properties.
 */
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.JsonSerialization;

namespace MiraLor.RecentFiles.ViewModels
{
    internal class RecentFilesData
    {
        public RecentFilesData(
            LocalRecentFiles localRecentFiles,
            CloudRecentFiles cloudRecentFiles,
            CloudFavoriteFiles cloudFavoriteFiles)
        {
            // Arguments are stored as given with no null check, so a property can be null.
            LocalRecentFiles = localRecentFiles;
            CloudRecentFiles = cloudRecentFiles;
            CloudFavoriteFiles = cloudFavoriteFiles;
        }

        public LocalRecentFiles LocalRecentFiles { get; }

        public CloudRecentFiles CloudRecentFiles { get; }

        public CloudFavoriteFiles CloudFavoriteFiles { get; }
    }
}
