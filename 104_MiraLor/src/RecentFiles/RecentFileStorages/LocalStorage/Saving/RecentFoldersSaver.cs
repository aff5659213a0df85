/*
 * Turns a LocalFoldersHolder into RecentFolderData and writes it as indented JSON followed by a
 * newline to the given writer, whose owner decides which file it targets and when it is closed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using QuareFen.RecentFiles.JsonSerialization;
using QuareFen.Logging;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage.Saving
{
    public class RecentFoldersSaver
    {
        private readonly StreamWriter stream;

        public RecentFoldersSaver(StreamWriter stream)
        {
            this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }

        public void Save(LocalFoldersHolder recentFolders)
        {
            if (recentFolders == null)
            {
                throw new ArgumentNullException(nameof(recentFolders));
            }

            // Only the holder's current values are written, in the order the dictionary enumerates
            // them.
            var recentFolderData = new RecentFolderData
            {
                Folders = recentFolders.RecentFolders.ToArray()
            };

            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
            };
            // Serialization or write errors are only logged, and the caller gets no exception.
            try
            {
                string jsonString = JsonSerializer.Serialize(recentFolderData, options);
                stream.WriteLine(jsonString);
            }
            catch (Exception ex)
            {
                Log.WriteRelease(nameof(RecentFoldersSaver), $"Saving recent folders faild with ex: {ex.Message}");
            }
        }
    }
}
