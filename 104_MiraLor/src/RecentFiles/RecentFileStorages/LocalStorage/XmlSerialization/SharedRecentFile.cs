using System;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage.XmlSerialization
{
    /// <summary>
    /// A recent file of the older XML recents store.
    /// </summary>
    public class RecentFile
    {
        public string FilePath { get; set; }

        public DateTime AccessDateUtc { get; set; }

        public bool IsFavourite { get; set; }
    }

    /// <summary>
    /// A shared link of the older XML recents store.
    /// </summary>
    public class SharedRecentFile
    {
        public string Account { get; set; }

        public string FileKey { get; set; }

        public string FileName { get; set; }

        public string OwnerName { get; set; }

        public string Access { get; set; }

        public DateTime AccessDateUtc { get; set; }

        public bool IsFavourite { get; set; }
    }
}
