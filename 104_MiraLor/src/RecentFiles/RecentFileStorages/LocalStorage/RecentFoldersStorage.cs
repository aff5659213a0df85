/*
 * Stores recent folders in a per-user JSON file under local app data and prepares the path of the
 * recent-files file, converting legacy data into it when needed. Every folder operation resolves
 * the file path for the current user, creating an empty file if absent, and loads it into a fresh
 * LocalFoldersHolder capped at RecentFoldersMaxNumber. For edits it then applies a callback and
 * rewrites the whole file only when the callback reports a change. Nothing is cached between
 * calls, so each call reflects the file as it is on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonServiceLocator;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.RecentFiles.JsonSerialization;
using MiraLor.Exceptions;
using MiraLor.FileSystemInteractions;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.Loading;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.Saving;
using MiraLor.Utils;


namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage
{
    public class RecentFoldersStorage : IRecentFoldersStorage
    {
        internal const int RecentFilesMaxNumber = 20;
        internal const int RecentFoldersMaxNumber = 10;

        private readonly ILocalAppData localAppDataProvider;

        /// <summary>
        /// Resolved lazily through the service locator on first use and shared by all instances;
        /// only GetRecentFoldersFileName reads it, to pick the logged-in user's account path.
        /// </summary>
        private static readonly Lazy<IBrivoViaService> brivoViaService = new(() => ServiceLocator.Current.GetInstance<IBrivoViaService>());

        public RecentFoldersStorage(ILocalAppData localAppDataProvider)
        {
            this.localAppDataProvider = localAppDataProvider;
        }

        public void RemoveFolder(string path)
        {
            ThrowIfNull(path);

            Modify(recentFolders =>
            {
                // Returning the removal result means the file is rewritten only when the path was
                // actually present.
                if (recentFolders.RemoveFolder(path))
                {
                    return true;
                }

                return false;
            });
        }

        public void AddOrUpdateRecentFolder(string path)
        {
            ThrowIfNull(path);

            Modify(recentFolders =>
            {
                // An existing entry gets a new access time instead of a new object being stored;
                // both branches return true, so the file is always rewritten.
                if (recentFolders.TryGetFolder(path, out RecentFolder recentFolder))
                {
                    recentFolder.AccessDateUtc = DateTime.UtcNow;
                }
                else
                {
                    var folder = new RecentFolder
                    {
                        Path = path,
                        AccessDateUtc = DateTime.UtcNow,
                    };

                    // Adding may evict the entry with the earliest access time when the holder
                    // already has RecentFoldersMaxNumber folders.
                    recentFolders.AddOrReplaceFolder(path, folder);
                }
                return true;
            });
        }

        public LocalFoldersHolder GetFolders()
        {
            string recentFoldersFileName = PrepareRecentFoldersFileName();
            // PrepareRecentFoldersFileName creates the file when it is absent, so opening the
            // reader does not fail on a first run.
            using (var stream = new StreamReader(recentFoldersFileName))
            {
                LocalFoldersHolder recentFoldersHolder = new LocalFoldersHolder(RecentFoldersMaxNumber);

                var recentFoldersLoader = new RecentFoldersLoader(stream);
                try
                {
                    recentFoldersLoader.Load(recentFoldersHolder);
                }
                catch (System.Runtime.Serialization.SerializationException ex)
                {
                    throw new RecentFilesLoadingException("RecentLocalStorage cannot be loaded!", recentFoldersFileName, ex);
                }

                return recentFoldersHolder;
            }
        }

        private void ThrowIfNull(string parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }
        }

        /// <summary>
        /// Read, modify and write cycle shared by both edit methods, where the callback returns
        /// true to request a save. The returned sequence is the holder's dictionary values after
        /// the change, whether or not they were saved.
        /// </summary>
        private IEnumerable<RecentFolder> Modify(Func<LocalFoldersHolder, bool> modify)
        {
            string recentFoldersFileName = PrepareRecentFoldersFileName();

            bool modified = false;
            LocalFoldersHolder recentFoldersHolder = new LocalFoldersHolder(RecentFoldersMaxNumber);
            using (var stream = new StreamReader(recentFoldersFileName))
            {
                var recentFoldersLoader = new RecentFoldersLoader(stream);
                try
                {
                    recentFoldersLoader.Load(recentFoldersHolder);
                }
                catch (System.Runtime.Serialization.SerializationException ex)
                {
                    throw new RecentFilesLoadingException("RecentLocalStorage cannot be loaded!", recentFoldersFileName, ex);
                }
                // The callback runs while the reader is still open, but writing waits until the
                // using block has closed it, so the file is not held by two streams at once.
                modified = modify(recentFoldersHolder);
            }

            if (modified)
            {
                // Opening a StreamWriter on a path overwrites the file, so the saver writes the
                // full holder content rather than only the change.
                using (var stream = new StreamWriter(recentFoldersFileName))
                {
                    var recentFoldersSaver = new RecentFoldersSaver(stream);
                    recentFoldersSaver.Save(recentFoldersHolder);
                }
            }

            return recentFoldersHolder.RecentFolders;
        }

        /// <summary>
        /// Returns the recent-files path for the given user. If that file does not exist yet, the
        /// configuration and target directories are created and, when a legacy RecentFilesV2 file
        /// exists, it is converted into the new file; otherwise the path is returned without
        /// creating the file.
        /// </summary>
        public string Prepare(User user)
        {
            string recentFileName = GetRecentFileName(user);

            if (File.Exists(recentFileName))
            {
                return recentFileName;
            }

            var directoryName = Path.GetDirectoryName(recentFileName);

            localAppDataProvider.CreateFolder(localAppDataProvider.CreateConfigurationUserDataPath);
            localAppDataProvider.CreateFolder(directoryName);

            string recentFilesFileName = Path.Combine(localAppDataProvider.CreateConfigurationUserDataPath, "RecentFilesV2");
            if (File.Exists(recentFilesFileName))
            {
                var favouriteFilesFileName = Path.Combine(localAppDataProvider.CreateConfigurationUserDataPath, @"FavouriteFilesV2");
                Transform(recentFilesFileName, favouriteFilesFileName, recentFileName);
            }

            return recentFileName;
        }

        private string PrepareRecentFoldersFileName()
        {
            string recentFileName = GetRecentFoldersFileName();

            if (File.Exists(recentFileName))
            {
                return recentFileName;
            }

            var directoryName = Path.GetDirectoryName(recentFileName);

            localAppDataProvider.CreateFolder(localAppDataProvider.CreateConfigurationUserDataPath);
            localAppDataProvider.CreateFolder(directoryName);

            // An empty file is created and closed at once; the loader treats blank content as
            // having no folders.
            using (File.Create(recentFileName)){}

            return recentFileName;
        }

        private string GetRecentFileName(User user)
        {
            string path;
            if (user.IsLogged)
            {
                path = localAppDataProvider.GetLocalRecentFilesPath(user.Account);
            }
            else
            {
                path = localAppDataProvider.GetLocalRecentFilesPath();
            }

            return path;
        }

        private string GetRecentFoldersFileName()
        {
            string path;
            if (brivoViaService.Value.User.IsLogged)
            {
                path = localAppDataProvider.GetLocalRecentFoldersPath(brivoViaService.Value.User.Account);
            }
            else
            {
                path = localAppDataProvider.GetLocalRecentFoldersPath();
            }

            return path;
        }

        /// <summary>
        /// Loads the legacy recents, together with the favourites when that file exists, into a
        /// holder capped at RecentFilesMaxNumber, writes them in the new format and then deletes
        /// both legacy files.
        /// </summary>
        private void Transform(string recentsFileName, string favouritesFileName, string newRecentFile)
        {
            using (var recentsStream = StreamHelper.WaitForReadStream(recentsFileName, 50))
            {
                LocalFilesHolder recentFilesHolder = new LocalFilesHolder(RecentFilesMaxNumber);

                if (File.Exists(favouritesFileName))
                {
                    using (var favouritesStream = StreamHelper.WaitForReadWriteStream(favouritesFileName, 50))
                    {
                        var recentFilesLoader = new OldRecentFilesLoader(recentsStream, favouritesStream);
                        recentFilesLoader.Load(recentFilesHolder);
                    }
                }
                else
                {
                    var recentFilesLoader = new OldRecentFilesLoader(recentsStream);
                    recentFilesLoader.Load(recentFilesHolder);
                }

                //transform
                EnsureDirectoryCreated(Path.GetDirectoryName(newRecentFile));

                using (var stream = StreamHelper.WaitForReadWriteStream(newRecentFile, 50))
                {
                    var recentFileSaver = new RecentFilesSaver(stream);
                    recentFileSaver.Save(recentFilesHolder);
                }
            }

            // Deletion runs only after every stream is disposed, and any failure is ignored, so
            // Prepare still returns the newly written file.
            DeleteFileSafely(recentsFileName);
            DeleteFileSafely(favouritesFileName);
        }

        private static void EnsureDirectoryCreated(string newRecentFileDirectory)
        {
            if (!Directory.Exists(newRecentFileDirectory))
            {
                Directory.CreateDirectory(newRecentFileDirectory);
            }
        }

        private static void DeleteFileSafely(string fileName)
        {
            try
            {
                File.Delete(fileName);
            }
            catch
            {
            }
        }
    }
}
