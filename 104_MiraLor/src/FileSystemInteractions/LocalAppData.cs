/*
 * Builds the per-user configuration folder from the application data directory plus the
 * constructor's directory name, with an optional account ID subfolder. It also gives paths inside
 * that folder for recent files, recent folders and a recent-files database. Reading
 * CreateConfigurationUserDataPath or calling any Get method creates the needed folders first,
 * while ConfigurationUserDataPath only computes the path.
 */
using System;
using System.IO;
using MiraLor;

namespace MiraLor.FileSystemInteractions 
{
    public class LocalAppData : ILocalAppData
    {
        private readonly string appDirectoryName;

        public LocalAppData(string appDirectoryName)
        {
            this.appDirectoryName = appDirectoryName;
        }

        public string AppRegistryName => appDirectoryName;

        /// <summary>
        /// Gives the same path as ConfigurationUserDataPath but first makes sure the folder exists;
        /// the result of CreateFolder is ignored, so the path is returned even if creation failed.
        /// </summary>
        public string CreateConfigurationUserDataPath
        {
            get
            {
                string path = ConfigurationUserDataPath;
                CreateFolder(path);
                return path;
            }
        }

        public string ConfigurationUserDataPath
        {
            get
            {
                return Path.Combine(PathConstants.ApplicationDataDirectory, AppRegistryName);
            }
        }

        /// <summary>
        /// Returns true when the folder already exists or was just created, and false when any
        /// exception is thrown, so callers never see the error itself.
        /// </summary>
        public bool CreateFolder(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// For appDirectoryName "App" and accountId "42" this yields
        /// ApplicationDataDirectory\App\42, creating both folder levels along the way.
        /// </summary>
        public string GetConfigurationUserDataPath(string accountId)
        {
            string path = Path.Combine(CreateConfigurationUserDataPath, accountId);
            CreateFolder(path);
            return path;
        }

        public string GetLocalRecentFilesPath(string accountId)
        {
            return Path.Combine(GetConfigurationUserDataPath(accountId), "RecentFiles_v3.xml");
        }

        public string GetLocalRecentFilesPath()
        {
            return Path.Combine(CreateConfigurationUserDataPath, "RecentFiles_v3.xml");
        }

        /// <summary>
        /// Returns the recent folder json location path, per account ID.
        /// </summary>
        public string GetLocalRecentFoldersPath(string accountId)
        {
            return Path.Combine(GetConfigurationUserDataPath(accountId), "RecentFolders.json");
        }

        /// <summary>
        /// Returns the recent folder json location path.
        /// </summary>
        public string GetLocalRecentFoldersPath()
        {
            return Path.Combine(CreateConfigurationUserDataPath, "RecentFolders.json");
        }

        public string GetRecentFilesDb()
        {
            return Path.Combine(CreateConfigurationUserDataPath, "RecentFiles.db");
        }
    }
}
