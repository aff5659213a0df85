using System;
using Synchronizer.Drive;

namespace Synchronizer.Core.Synchronization
{

    public class SyncUser : ISyncUser
    {
        /// <summary>
        /// Account and token are required and throw when null; a null name becomes an empty string.
        /// The root path is stored unchecked, so it may be null.
        /// </summary>
        public SyncUser(string account, string token, string name, string rootPath)
        {
            if (account == null)
            {
                throw new ArgumentNullException(nameof(account));
            }

            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            if (name == null)
            {
                name = string.Empty;
            }

            User = new MSUser(account, token, name);
            RootPath = rootPath;
        }

        public MSUser User { get; }

        public string RootPath { get; }

        /// <summary>
        /// Removes every occurrence of the root path, not only a leading one, then trims
        /// backslashes from both ends. For example, root "C:\Sync" and "C:\Sync\a\b.txt" give
        /// "a\b.txt".
        /// </summary>
        public string GetRelativePath(string fullPath)
        {
            return fullPath.Replace(this.RootPath, string.Empty).Trim('\\');
        }
    }
}
