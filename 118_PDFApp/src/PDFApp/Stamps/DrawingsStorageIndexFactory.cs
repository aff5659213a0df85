/*
 * Picks the index type by file path: the shared default index file loads as DrawingsStorageIndex,
 * and any other path as SyncedDrawingsStorageIndex.
 */
using System;
using System.Threading.Tasks;

namespace PDFApp.Stamps
{
    public class DrawingsStorageIndexFactory
    {
        #region "Private methods"

        private static bool IsAnonymousIndexFile(string path)
        {
            // Paths are compared as strings, ignoring case, with no normalization, so an
            // equivalent path written differently counts as non-default.
            return string.Equals(path, DrawingsStoragePaths.DefaultIndexFilePath, StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion

        #region "Public methods"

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
            else
            {
                return SyncedDrawingsStorageIndex.LoadAsync(path);
            }
        }

        #endregion
    }
}
