/*
 * Holds an account's credentials, wrapped in MSUser, together with the local root folder. It
 * converts full local paths into paths relative to that root.
 */
using System;
using System.IO;
using Synchronizer.Drive;

namespace Synchronizer.Core.Synchronization
{

    public class SyncUser : ISyncUser
    {
        /// <summary>
        /// Account and token are required, and a null name becomes empty. rootPath is stored
        /// unchecked, but GetRelativePath calls TrimEnd on it, so it must not be null.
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
        /// Removes a leading root path (ignoring letter case, whole folder names only), then trims
        /// backslashes from both ends. For example, root "C:\Sync" and "C:\Sync\a\b.txt" give
        /// "a\b.txt".
        /// </summary>
        public string GetRelativePath(string fullPath)
        {
            string root = this.RootPath.TrimEnd('\\', Path.DirectorySeparatorChar);
            // The separator check stops root "C:\Sync" from matching "C:\Syncer\x", which then
            // takes the fallback below. A path equal to the root gives an empty string.
            if (fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                && (fullPath.Length == root.Length || fullPath[root.Length] == '\\' || fullPath[root.Length] == Path.DirectorySeparatorChar))
            {
                return fullPath.Substring(root.Length).Trim('\\', Path.DirectorySeparatorChar);
            }

            // Paths outside the root come back whole, with only leading and trailing backslashes
            // trimmed.
            return fullPath.Trim('\\');
        }
    }
}
