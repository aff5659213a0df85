using System;
using System.Collections.Generic;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.XmlSerialization;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage
{
    /// <summary>
    /// The recents read from the older XML store, handed to the recent files service to import.
    /// </summary>
    public class LocalFilesHolder
    {
        /// <summary>
        /// A limit below 1 is rejected, as for the folders' holder.
        /// </summary>
        public LocalFilesHolder(int limit)
        {
            if (limit < 1)
            {
                throw new ArgumentException("limit should be positive");
            }

            Limit = limit;
        }

        public int Limit { get; }

        public List<RecentFile> RecentFiles { get; } = new List<RecentFile>();

        public List<SharedRecentFile> SharedRecentFiles { get; } = new List<SharedRecentFile>();
    }
}
