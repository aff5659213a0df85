/*
 * Keeps a user's recent and favourite files in two stores. One is a local list of opened paths and
 * shared files, stored as JSON through the repository under an account key. The other is a cache
 * of cloud recents and favourites fetched from a remote API. Every local edit goes through Save,
 * which gives the repository a callback that deserializes the stored JSON, applies one change and
 * writes it back. SyncData fetches the first page of cloud favourites and recents in parallel and
 * replaces each cache only when the server's change stamp differs from the caller's. Favourite
 * marking and recent removal call the remote API first, so a failing call leaves the cached JSON
 * unchanged.
 */
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.RecentFiles.RecentFileStorages;
using MiraLor.RecentFiles.RecentFileStorages.CloudStorage;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.JsonSerialization;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.XmlSerialization;
using MiraLor.Utils;
using QuareFen.RecentFiles.JsonSerialization;
using Newtonsoft.Json;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.RecentFiles.ViewModels
{
    public class RecentFilesService
    {
        /// <summary>
        /// Limit on entries flagged IsFavorite in Files; both pin methods count only that list and
        /// throw once this many are already flagged.
        /// </summary>
        internal const int LocalFavouriteFilesMaxNumber = 15;
        /// <summary>
        /// Limit on Files plus SharedFiles together; adding a new entry past it evicts one least
        /// recently accessed entry.
        /// </summary>
        internal const int LocalRecentFilesMaxNumber = 20;

        /// <summary>
        /// Page sizes requested from the server; each sync asks for a single page starting at the
        /// null cursor.
        /// </summary>
        private const int RecentChunkSize = 30;
        private const int FavoritesChunkSize = 10;

        /// <summary>
        /// Storage key used when the user is not logged in, so every non-logged session reads and
        /// writes the same stored data.
        /// </summary>
        private const string NonLoggedUser = "NonLogged";
        private const string Cursor = null; //used to clarify null scope

        private readonly IRecentFilesRepository repository;
        private readonly IBrivoViaService brivoViaService;
        private readonly IRecentFileFilter filter;
        private readonly ILogger logger;
        private readonly IDateTimeProvider dateTimeProvider;

        /// <summary>
        /// Supplies a real clock; the internal constructor lets a caller pass its own provider so
        /// access times can be fixed.
        /// </summary>
        public RecentFilesService(User user, IRecentFilesRepository repository, IBrivoViaService brivoViaService, IRecentFileFilter filter,
            ILogger logger)
            : this(user, repository, brivoViaService, filter, logger, dateTimeProvider: new DateTimeProvider())
        {

        }

        internal RecentFilesService(User user, IRecentFilesRepository repository, IBrivoViaService brivoViaService, IRecentFileFilter filter,
            ILogger logger, IDateTimeProvider dateTimeProvider)
        {
            User = user;
            this.repository = repository;
            this.brivoViaService = brivoViaService;
            this.filter = filter;
            this.logger = logger;
            this.dateTimeProvider = dateTimeProvider;
        }

        internal User User { get; }
        /// <summary>
        /// Key for every repository read and write; the remote API calls use User.Account and
        /// User.Token directly instead.
        /// </summary>
        private string Account
        {
            get => User.IsLogged ? User.Account : NonLoggedUser;
        }

        /// <summary>
        /// Reads outside the Save callback; null or empty stored data yields an empty set, not
        /// null.
        /// </summary>
        internal LocalRecentFiles GetLocalRecentFiles()
        {
            var jsonData = repository.GetLocalRecentData(Account);

            LocalRecentFiles localRecentFiles;

            if (!string.IsNullOrEmpty(jsonData))
                localRecentFiles = JsonConvert.DeserializeObject<LocalRecentFiles>(jsonData);
            else
                localRecentFiles = new LocalRecentFiles();

            return localRecentFiles;
        }

        /// <summary>
        /// Fetches all three stored parts in one repository call; any part that is null or empty
        /// becomes a new empty object.
        /// </summary>
        internal RecentFilesData GetAllRecentFiles()
        {
            var recentData = repository.GetAllData(Account);

            var localRecents = GetOrDefault<LocalRecentFiles>(recentData.LocalRecents);
            var cloudRecents = GetOrDefault<CloudRecentFiles>(recentData.CloudRecents);
            var cloudFavorites = GetOrDefault<CloudFavoriteFiles>(recentData.CloudFavorites);

            var recentFilesData = new RecentFilesData(localRecents, cloudRecents, cloudFavorites);
            return recentFilesData;
        }

        /// <summary>
        /// Both syncs start before either is awaited, so the two requests overlap. Any exception,
        /// including cancellation, is logged and the method returns false, even if the other sync
        /// has already saved its new data.
        /// </summary>
        internal async Task<bool> SyncData(long? favoritesLastUpdate, long? recentsLastUpdate, CancellationToken ct = default)
        {
            bool changed = false;
            try
            {

                Task<bool> favoritesChanged = SyncFavorites(favoritesLastUpdate, ct);
                Task<bool> recentsChanged = SyncRecents(recentsLastUpdate, ct);

                await Task.WhenAll(new[] { favoritesChanged, recentsChanged });
                // After WhenAll both tasks have completed, so these awaits only read the results;
                // the outcome is true if either cache was replaced.
                changed |= await favoritesChanged;
                changed |= await recentsChanged;
            }
            catch (Exception e)
            {
                logger.LogError("Fetch recent files failed: ", e);
                changed = false;
            }
            return changed;
        }

        /// <summary>
        /// Matches on exact path equality. A known path only gets a new access time; a new path is
        /// appended and then the size limit is checked. Example: 12 files and 8 shared files make
        /// 20, so adding a 21st path evicts the oldest entry across both lists.
        /// </summary>
        internal void AddOrUpdateRecentFile(string filePath)
        {
            ThrowIfNull(filePath);
            Save(localRecentFiles =>
            {
                var localRecentFile = localRecentFiles.Files.FirstOrDefault(local => local.FilePath == filePath);
                if (localRecentFile != null)
                {
                    localRecentFile.AccessDateUtc = dateTimeProvider.UtcNow;
                }
                else
                {
                    var recentFile = new LocalRecentFile
                    {
                        FilePath = filePath,
                        AccessDateUtc = dateTimeProvider.UtcNow
                    };

                    localRecentFiles.Files.Add(recentFile);

                    // Checked only on insert, because refreshing an existing entry leaves the
                    // count unchanged.
                    ProtectLimitSizeIfOverflow(localRecentFiles);
                }
            });
        }

        /// <summary>
        /// Shared entries are identified by account plus key. A repeat visit refreshes the access
        /// time and access value but keeps the file name and owner stored the first time. ownerName
        /// and access are not null-checked.
        /// </summary>
        internal void AddOrUpdateRecentFile(string account, string fileKey, string ownerName, string fileName, string access)
        {
            ThrowIfNull(account);
            ThrowIfNull(fileKey);
            ThrowIfNull(fileName);
            Save(localRecentFiles =>
            {
                var localRecentFile = localRecentFiles.SharedFiles.FirstOrDefault(local => local.Account == account && local.FileKey == fileKey);
                if (localRecentFile != null)
                {
                    localRecentFile.AccessDateUtc = dateTimeProvider.UtcNow;
                    localRecentFile.Access = access;
                }
                else
                {
                    var recentFile = new LocalSharedFile
                    {
                        Account = account,
                        FileKey = fileKey,
                        FileName = fileName,
                        AccessDateUtc = dateTimeProvider.UtcNow,
                        OwnerName = ownerName,
                        Access = access
                    };

                    localRecentFiles.SharedFiles.Add(recentFile);

                    ProtectLimitSizeIfOverflow(localRecentFiles);
                }
            });
        }

        /// <summary>
        /// The limit check counts favourites in Files, then GetLocalSharedFile throws if no shared
        /// entry matches. An exception leaves the callback before the new JSON is assigned back to
        /// the stored data.
        /// </summary>
        internal void PinRecentFile(string account, string fileKey)
        {
            ThrowIfNull(account);
            ThrowIfNull(fileKey);
            Save(recentFiles =>
            {
                var count = recentFiles.Files.Count(file => file.IsFavorite);
                if (count >= LocalFavouriteFilesMaxNumber)
                    throw new InvalidOperationException("pinned max size has already been reached");

                var localFile = GetLocalSharedFile(recentFiles, account, fileKey);
                localFile.IsFavorite = true;
            });
        }

        /// <summary>
        /// A missing entry throws inside GetLocalSharedFile, before the check below is reached.
        /// </summary>
        internal void UnpinRecentFile(string account, string fileKey)
        {
            ThrowIfNull(account);
            ThrowIfNull(fileKey);
            Save(recentFiles =>
            {
                var localFile = GetLocalSharedFile(recentFiles, account, fileKey);
                if (localFile is null)
                    throw new InvalidOperationException("Shared file not found!");

                localFile.IsFavorite = false;
            });
        }

        /// <summary>
        /// There is no limit check because unpinning can only lower the favourite count; an unknown
        /// path throws.
        /// </summary>
        internal void UnpinRecentFile(string filePath)
        {
            ThrowIfNull(filePath);
            Save(recentFiles =>
            {
                var localRecentFile = GetLocalRecentFile(recentFiles, filePath);
                localRecentFile.IsFavorite = false;
            });
        }

        /// <summary>
        /// The limit is checked before the lookup, so with 15 favourites already flagged, pinning
        /// even an already-pinned path throws.
        /// </summary>
        internal void PinRecentFile(string filePath)
        {
            ThrowIfNull(filePath);
            Save(recentFiles =>
            {
                var count = recentFiles.Files.Count(file => file.IsFavorite);
                if (count >= LocalFavouriteFilesMaxNumber)
                    throw new InvalidOperationException("pinned max size has already been reached");

                var localRecentFile = GetLocalRecentFile(recentFiles, filePath);
                localRecentFile.IsFavorite = true;
            });
        }

        /// <summary>
        /// An unknown path is ignored, and the unchanged data is still written back through Save.
        /// </summary>
        internal void RemoveRecentFile(string filePath)
        {
            ThrowIfNull(filePath);
            Save(recentFiles =>
            {
                var item = recentFiles.Files.FirstOrDefault(file => file.FilePath == filePath);
                if (item != null)
                    recentFiles.Files.Remove(item);
            });
        }

        /// <summary>
        /// Same as the path overload, but matched on account and key.
        /// </summary>
        internal void RemoveRecentFile(string account, string fileKey)
        {
            ThrowIfNull(account);
            ThrowIfNull(fileKey);
            Save(recentFiles =>
            {
                var item = recentFiles.SharedFiles.FirstOrDefault(shared => shared.Account == account && shared.FileKey == fileKey);
                if (item != null)
                    recentFiles.SharedFiles.Remove(item);
            });
        }

        /// <summary>
        /// Replaces both lists wholesale instead of merging them, and applies no size limit, so an
        /// import can leave more than LocalRecentFilesMaxNumber entries. Shared entries whose
        /// OwnerName is exactly "read", "write" or "none" are dropped.
        /// </summary>
        internal void ImportFrom(LocalFilesHolder holder)
        {
            Guard.ThrowExceptionIfNull(holder, nameof(holder));
            Save(localRecentFiles =>
            {
                localRecentFiles.Files = holder.RecentFiles.Select(rf =>
                    new LocalRecentFile
                    {
                        FilePath = rf.FilePath,
                        AccessDateUtc = rf.AccessDateUtc,
                        IsFavorite = rf.IsFavourite
                    }).ToList();
                localRecentFiles.SharedFiles = holder.SharedRecentFiles
                    .Where((SharedRecentFile sf) => sf.OwnerName != "read" && sf.OwnerName != "write" && sf.OwnerName != "none")
                    .Select(sf =>
                    new LocalSharedFile
                    {
                        FileKey = sf.FileKey,
                        Access = sf.Access,
                        AccessDateUtc = sf.AccessDateUtc,
                        Account = sf.Account,
                        FileName = sf.FileName,
                        IsFavorite = sf.IsFavourite,
                        OwnerName = sf.OwnerName
                    }).ToList();
            });
        }

        /// <summary>
        /// The remote call runs first; if it throws, neither cache is touched. The favourite is
        /// appended without a duplicate check, then any matching cloud recent gets its Favorite
        /// flag set.
        /// </summary>
        internal async Task MarkAsFavorite(CloudFavoriteFile favorite, CancellationToken ct)
        {
            FileId fileId = new()
            {
                Account = favorite.File.Account,
                Key = favorite.File.Key,
            };
            await MakeFavorite(fileId, favorite: true, ct);

            CloudFavoriteFiles favoriteFiles = GetFavorites();
            favoriteFiles.Files.Add(favorite);

            SaveFavorites(favoriteFiles);
            UpdateCloudRecents(fileId, favorite: true);
        }

        /// <summary>
        /// Removes only the first favourite whose account and key match, and saves the favourites
        /// and recents even when nothing matched.
        /// </summary>
        internal async Task UnmarkAsFavorite(CloudFile cloudFile, CancellationToken ct)
        {
            FileId fileId = new()
            {
                Account = cloudFile.Account,
                Key = cloudFile.Key,
            };
            await MakeFavorite(fileId, favorite: false, ct);

            CloudFavoriteFiles favorites = GetFavorites();
            CloudFavoriteFile? favorite = favorites.Files.FirstOrDefault(f => f.File.Account == fileId.Account && f.File.Key == fileId.Key);
            if (favorite != null)
            {
                favorites.Files.Remove(favorite);
            }

            SaveFavorites(favorites);
            UpdateCloudRecents(fileId, favorite: false);
        }

        /// <summary>
        /// The category is passed straight to the server. The local cache is rewritten only when a
        /// matching cloud recent was actually removed.
        /// </summary>
        internal async Task RemoveRecent(FileId fileId, string category, CancellationToken ct)
        {
            await brivoViaService.Api.RemoveRecent(User.Account, User.Token, fileId, category, ct);

            string cloudRecentJson = repository.GetCloudRecentData(Account);
            CloudRecentFiles recents = GetOrDefault<CloudRecentFiles>(cloudRecentJson);
            CloudRecentFile? file = recents.Files.FirstOrDefault(f => f.File.Account == fileId.Account && f.File.Key == fileId.Key);
            if (file != null)
            {
                recents.Files.Remove(file);
                SaveRecents(recents);
            }
        }

        /// <summary>
        /// Throws instead of returning null, so the pin and unpin callers can set flags on the
        /// result directly.
        /// </summary>
        private LocalRecentFile GetLocalRecentFile(LocalRecentFiles recentFiles, string filePath)
        {
            var recentFile = recentFiles.Files.FirstOrDefault(file => file.FilePath == filePath);
            if (recentFile == null)
                throw new InvalidOperationException("FilePath was not found!");
            return recentFile;
        }

        /// <summary>
        /// Shared counterpart of GetLocalRecentFile, matching on both account and key.
        /// </summary>
        private LocalSharedFile GetLocalSharedFile(LocalRecentFiles recentFiles, string account, string fileKey)
        {
            var sharedFile = recentFiles.SharedFiles.FirstOrDefault(shared => shared.Account == account && shared.FileKey == fileKey);
            if (sharedFile == null)
                throw new InvalidOperationException("Shared file not found!");
            return sharedFile;
        }

        private void ThrowIfNull(string parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));
        }

        /// <summary>
        /// Removes at most one entry. That is enough because each insert grows the total by exactly
        /// one: 20 becomes 21, which exceeds 20, so one eviction brings it back to 20.
        /// </summary>
        private void ProtectLimitSizeIfOverflow(LocalRecentFiles localRecentFiles)
        {
            if (localRecentFiles.Files.Count + localRecentFiles.SharedFiles.Count > LocalRecentFilesMaxNumber)
            {
                RemoveLastAccessedItem(localRecentFiles);
            }
        }

        /// <summary>
        /// Takes the least recently accessed entry of each list and removes whichever of the two is
        /// older. An empty list gives a null date and is filtered out. If both lists are empty,
        /// FirstOrDefault returns a default tuple whose null action is skipped. On equal dates the
        /// stable OrderBy keeps the local entry first. Example: if the oldest shared file was
        /// accessed before the oldest local path, the shared file is removed.
        /// </summary>
        private void RemoveLastAccessedItem(LocalRecentFiles files)
        {
            var oldestLocal = files.Files.OrderBy(r => r.AccessDateUtc).FirstOrDefault();
            var oldestShared = files.SharedFiles.OrderBy(sh => sh.AccessDateUtc).FirstOrDefault();

            var findOldest = new List<(Action, DateTime?)>()
                {
                    (() => files.Files.Remove(oldestLocal!), oldestLocal?.AccessDateUtc),
                    (() => files.SharedFiles.Remove(oldestShared!), oldestShared?.AccessDateUtc)
                }
                .Where(it => it.Item2.HasValue)
                .OrderBy(it => it.Item2)
                .FirstOrDefault();

            findOldest.Item1?.Invoke();
        }

        /// <summary>
        /// Recents are narrowed by the filter's category; lastUpdate is passed on unchanged,
        /// including null.
        /// </summary>
        private Task<ChangedListPager<RecentFileResult>> FetchRecentFiles(string cursor, int size, long? lastUpdate, CancellationToken ct)
        {
            ListOptions listOptions = new ListOptions
            {
                Cursor = cursor,
                Size = size,
            };

            return brivoViaService.Api.ListRecentsOpt(User.Account, User.Token, filter.Category, listOptions, lastUpdate, ct);
        }

        /// <summary>
        /// Favourites are narrowed by the filter's open extensions, and a null lastUpdate is sent
        /// as 0.
        /// </summary>
        private Task<ChangedListPager<FavoriteFileResult>> FetchFavoritesFiles(
            string cursor,
            int size,
            long? lastUpdate,
            CancellationToken ct)
        {
            ListOptions listOptions = new()
            {
                Cursor = cursor,
                Size = size,
            };
            List<string> extensions = filter.FileOpenExtensions.ToList();

            return brivoViaService.Api.ListFavorites(User.Account, User.Token, listOptions, extensions, lastUpdate ?? 0, ct);
        }

        /// <summary>
        /// Null or empty JSON gives a fresh T, so callers can read Files without a null check on
        /// the container.
        /// </summary>
        private T GetOrDefault<T>(string jsonData) where T : new()
        {
            if (!string.IsNullOrEmpty(jsonData))
                return JsonConvert.DeserializeObject<T>(jsonData);
            else
                return new T();
        }

        /// <summary>
        /// Read, modify and write all happen inside the repository callback, so the change applies
        /// to the data the repository hands over. If modify throws, JsonData is never reassigned.
        /// </summary>
        private void Save(Action<LocalRecentFiles> modify)
        {
            repository.SaveLocalRecentData(Account, oldData =>
            {
                LocalRecentFiles localRecentFiles = GetLocalRecentFiles(oldData.JsonData);
                modify.Invoke(localRecentFiles);
                string jsonData = JsonConvert.SerializeObject(localRecentFiles);
                oldData.JsonData = jsonData;
            });
        }

        /// <summary>
        /// Same parsing as the public reader, but it works on the JSON the repository passed to the
        /// Save callback.
        /// </summary>
        private LocalRecentFiles GetLocalRecentFiles(string? jsonData)
        {
            LocalRecentFiles localRecentFiles;
            if (!string.IsNullOrEmpty(jsonData))
                localRecentFiles = JsonConvert.DeserializeObject<LocalRecentFiles>(jsonData);
            else
                localRecentFiles = new LocalRecentFiles();
            return localRecentFiles;
        }

        /// <summary>
        /// The server's Changed stamp is compared with the caller's. Any difference, including a
        /// null caller stamp against a set server value, replaces the whole favourites cache with
        /// the first page. Null Items leave Files null.
        /// </summary>
        private async Task<bool> SyncFavorites(long? favoriteLastUpdate, CancellationToken ct)
        {
            bool changed = false;

            ChangedListPager<FavoriteFileResult> favorites = await FetchFavoritesFiles(Cursor, FavoritesChunkSize, favoriteLastUpdate, ct);
            if (favoriteLastUpdate != favorites.Changed)
            {
                CloudFavoriteFiles newFavorites = new()
                {
                    Changed = favorites.Changed,
                    Cursor = favorites.Cursor,
                    Files = favorites.Items?.Select(favorite => favorite.ToCloudFavoriteFile()).ToList(),
                };
                _ = JsonConvert.SerializeObject(newFavorites);

                SaveFavorites(newFavorites);

                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Serializes before entering the callback. The old data is parsed only so a parse failure
        /// gets logged, and the new JSON is written whether or not that parse succeeds.
        /// </summary>
        private void SaveFavorites(CloudFavoriteFiles favorites)
        {
            string newFavoritesJson = JsonConvert.SerializeObject(favorites);

            repository.SaveCloudFavoriteData(Account, favoriteData =>
            {
                if (!string.IsNullOrEmpty(favoriteData.JsonData))
                {
                    try
                    {
                        JsonConvert.DeserializeObject<CloudFavoriteFiles>(favoriteData.JsonData);
                    }
                    catch (Exception e)
                    {
                        logger.LogError("Failed to load old recent data: ", e);
                    }
                }

                favoriteData.JsonData = newFavoritesJson;
            });
        }

        /// <summary>
        /// Same pattern as SyncFavorites: the first page of recents replaces the cache only when
        /// the server's Changed stamp differs from the caller's.
        /// </summary>
        private async Task<bool> SyncRecents(long? recentLastUpdate, CancellationToken ct)
        {
            bool changed = false;

            ChangedListPager<RecentFileResult> recents = await FetchRecentFiles(Cursor, RecentChunkSize, recentLastUpdate, ct);
            if (recentLastUpdate != recents.Changed)
            {
                CloudRecentFiles newRecents = new()
                {
                    Changed = recents.Changed,
                    Cursor = recents.Cursor,
                    Files = recents.Items?
                        .Select(recent => recent.ToCloudRecentFile())
                        .ToList()
                };
                SaveRecents(newRecents);
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Works like SaveFavorites: the old recents JSON is parsed only to log a failure, then it
        /// is always overwritten.
        /// </summary>
        private void SaveRecents(CloudRecentFiles recents)
        {
            string cloudRecentJson = JsonConvert.SerializeObject(recents);
            repository.SaveCloudRecentData(Account, recentData =>
            {
                if (!string.IsNullOrEmpty(recentData.JsonData))
                {
                    try
                    {
                        JsonConvert.DeserializeObject<CloudRecentFiles>(recentData.JsonData);
                    }
                    catch (Exception e)
                    {
                        logger.LogError("Failed to load old recent data: ", e);
                    }
                }

                recentData.JsonData = cloudRecentJson;
            });
        }

        /// <summary>
        /// Returns an empty set when nothing is cached, so the favourite and unfavourite methods
        /// can add or remove entries directly.
        /// </summary>
        private CloudFavoriteFiles GetFavorites()
        {
            string? favoritesJson = repository.GetCloudFavoriteData(Account);
            CloudFavoriteFiles favorites = GetOrDefault<CloudFavoriteFiles>(favoritesJson);
            return favorites;
        }

        /// <summary>
        /// Returns the same fileId it receives; both callers ignore the result.
        /// </summary>
        private async Task<FileId> MakeFavorite(FileId fileId, bool favorite, CancellationToken ct)
        {
            await brivoViaService.Api.MakeFavorite(User.Account, User.Token, fileId, favorite, ct);
            return fileId;
        }

        /// <summary>
        /// Loads the cached cloud recents and flips the Favorite flag on the entry whose account
        /// and key match.
        /// </summary>
        private void UpdateCloudRecents(FileId fileId, bool favorite)
        {
            string cloudRecentJson = repository.GetCloudRecentData(Account);

            CloudRecentFiles recents = GetOrDefault<CloudRecentFiles>(cloudRecentJson);
            // Matching here uses account and key together, like the match used elsewhere.
            CloudRecentFile? file = recents.Files.FirstOrDefault(rf => rf.File.Account == fileId.Account && rf.File.Key == fileId.Key);
            if (file != null)
            {
                file.Favorite = favorite;
            }

            // Runs even when no entry matched, rewriting the cached recents unchanged.
            SaveRecents(recents);
        }
    }
}
