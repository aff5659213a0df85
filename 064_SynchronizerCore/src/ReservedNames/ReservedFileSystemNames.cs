/*
 * Decides whether a file name or any segment of a path is on a fixed reserved list. Paths under
 * the given root are first cut to their relative part, then split on both directory separators,
 * and each segment is checked case-insensitively by lowercasing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synchronizer.Common.Extensions;
using Synchronizer.Common.ReservedNames;

namespace Synchronizer.Core.ReservedNames
{
    public class ReservedFileSystemNames : IReservedFileSystemNames
    {
        /// <summary>
        /// Entries are stored in lowercase, since IsReserved lowercases its input before the
        /// lookup.
        /// </summary>
        private readonly HashSet<string> reservedFileNames;

        public ReservedFileSystemNames()
        {
            this.reservedFileNames = new HashSet<string>
            {
                "desktop.ini",
                ".telrezo.cache"
            };
        }


        public IEnumerable<string> Names => this.reservedFileNames;

        public bool IsReserved(string fileName)
        {
            // For example, "Desktop.INI" becomes "desktop.ini" and matches.
            return this.reservedFileNames.Contains(fileName.ToLower());
        }

        public bool ContainsReservedName(string path, string rootPath)
        {
            string relativeCheckedPath = string.Empty;
            // The root is only stripped at a separator boundary; for example, root "C:\Sync"
            // matches "C:\Sync\a" but not "C:\SyncOther\a", which is checked whole.
            if (!string.IsNullOrWhiteSpace(rootPath) && path.StartsWith(rootPath)
                && (path.Length == rootPath.Length
                    || rootPath[rootPath.Length - 1] == Path.DirectorySeparatorChar
                    || path[rootPath.Length] == Path.DirectorySeparatorChar))
            {
                relativeCheckedPath = rootPath.GetRelativePath(path);
            }
            else
            {
                relativeCheckedPath = path;
            }
            return ContainsReservedName(relativeCheckedPath);
        }

        public bool ContainsReservedName(string path)
        {
            // Splitting on both separators catches reserved names in mixed-separator paths, for
            // example "a/desktop.ini".
            return path.Split(new char[]
            {
                Path.DirectorySeparatorChar,
                Path.AltDirectorySeparatorChar
            }).Any(segment => IsReserved(segment));
        }

    }
}
