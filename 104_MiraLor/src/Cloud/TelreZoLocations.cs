/*
 * Reads an account name and files path from the sync.db SQLite database in one of two synchronizer
 * data directories, and lists a cloud file's folder names. Any failure in the database lookup is
 * logged and returns null instead of throwing.
 */
using MiraLor.Controls.FileMenuWindow.Common;
using MiraLor.RecentFiles.RecentFileStorages.CloudStorage;
using QuareFen.Logging;
using OfficeSuite.BrivoVia.Data;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace MiraLor.Cloud
{
    public class TelreZoLocations : ITelreZoLocations
    {
        public TelreZoInfo GetTelreZoDirectory()
        {
            return GetTelreZoInfo(PathConstants.SynchronizerDataDirectory);
        }

        public TelreZoInfo GetOfficeSuiteTelreZoInfo()
        {
            return GetTelreZoInfo(PathConstants.OfficeSuiteSynchronizerDataDirectory);
        }

        public IEnumerable<string> GetCloudDirectory(FileResult fileResult)
        {
            var cloudPathBuilder = new CloudPathBuilder();

            var pathEntries = cloudPathBuilder.Build(fileResult);
            // Keeps every entry but the last, so entries A, B, C yield A and B, and one or zero
            // entries yield nothing; Math.Max keeps the count passed to Take from going negative.
            return pathEntries.Take(Math.Max(0, pathEntries.Count() - 1)).Select(entry => entry.Name);
        }

        private static TelreZoInfo GetTelreZoInfo(string path)
        {
            try
            {
                var filepath = Path.Combine(path, "sync.db");

                if (File.Exists(filepath))
                {
                    // The path is quoted inside the connection string so spaces in it stay part of
                    // the Data Source value.
                    using (var connection = new SQLiteConnection($"Data Source='{filepath}';Version=3;New=False;"))
                    using (var command = new SQLiteCommand("select * from account_info", connection))
                    {
                        connection.Open();

                        using (var reader = command.ExecuteReader())
                        {
                            // Only the first row of account_info is used; an empty table makes the
                            // column reads below throw, and the catch turns that into a logged
                            // null.
                            reader.Read();

                            // A database NULL comes back as DBNull, not null, so both are checked.
                            if (reader["Path"] != null && reader["Account"] != null
                                && !(reader["Path"] is DBNull) && !(reader["Account"] is DBNull))
                            {
                                var telreZoFilesPath = reader["Path"].ToString();

                                return new TelreZoInfo(reader["Account"].ToString(), telreZoFilesPath);
                            }
                        }
                    }
                }
                else
                {
                    Log.WriteRelease(nameof(TelreZoLocations), "SyncDb was not found.");
                }
            }
            catch (Exception ex)
            {
                Log.WriteRelease(nameof(TelreZoLocations), $"Failed to get TelreZo Directory: {ex}");
            }

            // Reached when sync.db is missing, either column is null, or anything throws.
            return null;
        }
    }
}
