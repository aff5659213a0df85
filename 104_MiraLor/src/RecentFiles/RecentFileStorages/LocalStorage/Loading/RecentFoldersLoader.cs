/*
 * Reads the whole recent-folders JSON text from the given reader, deserializes it as
 * RecentFolderData and adds each folder to a LocalFoldersHolder keyed by its Path, so the holder's
 * size limit already applies while loading.
 */
using QuareFen.RecentFiles.JsonSerialization;
using QuareFen.Logging;
using System;
using System.IO;
using System.Text.Json;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage.Loading
{
    public class RecentFoldersLoader
    {
        private readonly StreamReader recentStream;

        public RecentFoldersLoader(StreamReader recentStream)
        {
            this.recentStream = recentStream;
        }

        public void Load(LocalFoldersHolder recentFoldersHolder)
        {
            if (recentFoldersHolder == null)
            {
                throw new ArgumentNullException(nameof(recentFoldersHolder));
            }

            // A null reader or blank text, such as the empty file created on first use, leaves the
            // holder untouched.
            if (recentStream != null)
            {
                string jsonString = recentStream.ReadToEnd();
                if (!string.IsNullOrWhiteSpace(jsonString))
                {
                    try
                    {
                        var recentFolderData = JsonSerializer.Deserialize<RecentFolderData>(jsonString);
                        foreach (var recentItem in recentFolderData.Folders)
                        {
                            recentFoldersHolder.AddOrReplaceFolder(recentItem.Path, recentItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure here, including a null Folders list, is logged and
                        // swallowed; folders added before the failure stay in the holder.
                        Log.WriteRelease(nameof(RecentFoldersLoader), $"Loading recent folders faild with ex: {ex.Message}");
                    }
                }
            }
        }
    }
}
