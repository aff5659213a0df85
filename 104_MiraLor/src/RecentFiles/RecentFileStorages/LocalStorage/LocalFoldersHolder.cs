/*
 * Keeps recent folders in a dictionary keyed by path and caps it at a fixed count: every add or
 * replace is followed by a check that evicts the entry with the earliest AccessDateUtc once the
 * count exceeds the limit. Lookups and removals go straight to the dictionary, and all three
 * public operations reject a null path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.RecentFiles.JsonSerialization;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage
{
    public class LocalFoldersHolder
    {
        private readonly Dictionary<string, RecentFolder> localFolders;
        private readonly int limit;
 
        public LocalFoldersHolder(int limit)
        {
            if (limit < 1)
            {
                throw new ArgumentException("limit should be positive");
            }

            this.limit = limit;
            localFolders = new Dictionary<string, RecentFolder>();
        }

        public IEnumerable<RecentFolder> RecentFolders => localFolders.Values;

        public void AddOrReplaceFolder(string path, RecentFolder folder)
        {
            ThrowIf(path == null, nameof(path));

            // Replacing an existing path keeps the count unchanged, so only new paths can trigger
            // eviction; with limit 10, adding an 11th path removes the entry with the earliest
            // access time, which may be the new one if its date is the earliest.
            localFolders[path] = folder;
            ProtectLimitSizeIfOverflow();
        }

        public bool TryGetFolder(string path, out RecentFolder recentFolder)
        {
            ThrowIf(path == null, nameof(path));
            return localFolders.TryGetValue(path, out recentFolder);
        }

        public bool RemoveFolder(string path)
        {
            ThrowIf(path == null, nameof(path));
            return localFolders.Remove(path);
        }

        private void ProtectLimitSizeIfOverflow()
        {
            if (localFolders.Count > limit)
            {
                RemoveLastAccessedItem();
            }
        }

        private void RemoveLastAccessedItem()
        {
            var itemToRemove = localFolders.OrderBy(kvp => kvp.Value.AccessDateUtc).FirstOrDefault();
            localFolders.Remove(itemToRemove.Key);
        }

        private void ThrowIf(bool condition, string paramName)
        {
            if (condition)
            {
                throw new ArgumentNullException(paramName);
            }
        }
    }
}
