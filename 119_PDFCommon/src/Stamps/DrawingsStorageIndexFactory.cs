/*
 * Picks the index class from the file path: the default index path gets DrawingsStorageIndex, and
 * any other path gets SyncedDrawingsStorageIndex.
 */
using System;
using System.Threading.Tasks;

namespace PDFCommon.Stamps
{
    public class DrawingsStorageIndexFactory
    {
        /// <summary>
        /// The comparison ignores case.
        /// </summary>
        private static bool IsAnonymousIndexFile(string path)
        {
            return String.Equals(path, DrawingsStoragePaths.DefaultIndexFilePath,
                    StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// With no user logged in, the active path equals the default path, so the plain index is
        /// loaded.
        /// </summary>
        public static Task<IDrawingsStorageIndex> LoadActiveIndexAsync()
        {
            return LoadIndexFile(DrawingsStoragePaths.ActiveIndexFilePath);
        }

        public static Task<IDrawingsStorageIndex> LoadIndexFile(string path)
        {
            if (IsAnonymousIndexFile(path))
            {
                return DrawingsStorageIndex.LoadAsync(path);
            }

            return SyncedDrawingsStorageIndex.LoadAsync(path);
        }
    }
}
