using System;
using Prism.Mvvm;

namespace QuareFen.Presentation.RecentFiles
{
    /// <summary>
    /// One entry of the recent files list.
    /// </summary>
    public abstract class RecentFileViewModel : BindableBase
    {
        protected RecentFileViewModel(string name, bool isFavourite, DateTime lastAccessDate)
        {
            Name = name;
            IsFavourite = isFavourite;
            LastAccessDate = lastAccessDate;
        }

        public string Name { get; }

        public bool IsFavourite { get; }

        /// <summary>
        /// When the file was last opened, in UTC.
        /// </summary>
        public DateTime LastAccessDate { get; }
    }

    /// <summary>
    /// A file opened from disk.
    /// </summary>
    public class RecentLocalFileViewModel : RecentFileViewModel
    {
        public RecentLocalFileViewModel(string filePath, bool isFavourite, DateTime lastAccessDate)
            : base(System.IO.Path.GetFileName(filePath), isFavourite, lastAccessDate)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }

    /// <summary>
    /// A file that another account shares by link, opened without signing in.
    /// </summary>
    public class RecentSharedLinkViewModel : RecentFileViewModel
    {
        public RecentSharedLinkViewModel(string account, string fileKey, string fileName, string ownerName, string access,
            bool isFavourite, DateTime lastAccessDate)
            : base(fileName, isFavourite, lastAccessDate)
        {
            Account = account;
            FileKey = fileKey;
            OwnerName = ownerName;
            Access = access;
        }

        public string Account { get; }

        public string FileKey { get; }

        public string OwnerName { get; }

        public string Access { get; }
    }
}
