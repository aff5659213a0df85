using System;
using System.Collections.Generic;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage.JsonSerialization
{
    /// <summary>
    /// The local recents of one account as the recent files repository stores them in JSON: the
    /// files opened from disk and the shared links opened without signing in.
    /// </summary>
    public class LocalRecentFiles
    {
        public List<LocalRecentFile> Files { get; set; } = new List<LocalRecentFile>();

        public List<LocalSharedFile> SharedFiles { get; set; } = new List<LocalSharedFile>();
    }

    public class LocalRecentFile
    {
        public string FilePath { get; set; }

        public DateTime AccessDateUtc { get; set; }

        public bool IsFavorite { get; set; }
    }

    public class LocalSharedFile
    {
        public string Account { get; set; }

        public string FileKey { get; set; }

        public string FileName { get; set; }

        public string OwnerName { get; set; }

        public string Access { get; set; }

        public DateTime AccessDateUtc { get; set; }

        public bool IsFavorite { get; set; }
    }
}
