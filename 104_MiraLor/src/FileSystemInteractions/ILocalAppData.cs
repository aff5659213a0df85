/*
 * Resolves per-user application data locations: the configuration user data folder, the
 * recent-files and recent-folders paths and the recent files database, and creates folders on
 * request.
 */
using System.Security.AccessControl;

namespace MiraLor.FileSystemInteractions
{
    public interface ILocalAppData
    {
        string AppRegistryName { get; }
        string CreateConfigurationUserDataPath { get; }


        /// <summary>
        /// Gets the main user data folder path
        /// </summary>
        string ConfigurationUserDataPath { get; }

        bool CreateFolder(string path);

        string GetConfigurationUserDataPath(string accountId);
        /// <summary>
        /// The recent-files and recent-folders getters each come in two overloads, one taking an
        /// accountId and one taking no argument.
        /// </summary>
        string GetLocalRecentFilesPath(string accountId);
        string GetLocalRecentFilesPath();

        string GetLocalRecentFoldersPath(string accountId);
        string GetLocalRecentFoldersPath();

        string GetRecentFilesDb();
    }
}
