/*
 * Keeps a list of auto-save sessions in a JSON file at storagePath, keyed by relative path, with a
 * checksum and a last-access time for each. Reads go through FindLocked and changes go through
 * ModifyLocked. Both open the file via StreamHelper, deserialize it, and pass the data to a
 * callback. ModifyLocked writes the data back only when the callback returns true. Every public
 * method catches and logs its own exceptions, so callers never see a failure; GetSession returns
 * null instead. At most 100 sessions are kept, and the entry with the oldest access time is
 * evicted first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiraLor.Utils;
using QuareFen.Core.Contracts.Data;
using QuareFen.Core.Contracts.Interfaces;
using Newtonsoft.Json;

namespace MiraLor.Storages
{
    [Serializable]
    internal class AutoSaveSessionJson
    {
        [JsonProperty(PropertyName = "RelativePath")]
        public string RelativePath { get; set; }
        [JsonProperty(PropertyName = "Checksum")]
        public string Checksum { get; set; }
        /// <summary>
        /// The value is stored under the JSON name DateModified, but in code it is the Access
        /// property, which drives eviction order.
        /// </summary>
        [JsonProperty(PropertyName = "DateModified")]
        public DateTime Access { get; set; }
    }

    [Serializable]
    internal class AutoSaveSessionsJson
    {
        public AutoSaveSessionsJson()
        {
            // Starting with an empty dictionary lets a new store, or the fallback for an
            // unreadable file, take entries straight away.
            Sessions = new Dictionary<string, AutoSaveSessionJson>();
        }

        [JsonProperty(PropertyName = "Sessions")]
        public Dictionary<string, AutoSaveSessionJson> Sessions { get; set; }
    }

    public class AutoSaveSessionsStorage : IAutoSaveSessionsStorage
    {
        /// <summary>
        /// Each add evicts at most one entry. Example: a store with 100 sessions gets a new path,
        /// the count becomes 101, and the entry with the earliest Access is dropped, leaving 100.
        /// </summary>
        private const int MaxSessionsCount = 100;

        private readonly ILogger logger;
        private readonly JsonSerializer serializer;
        /// <summary>
        /// Protected so that subclasses that override the virtual stream methods can still reach
        /// the path.
        /// </summary>
        protected readonly string storagePath;

        public AutoSaveSessionsStorage(string storagePath, ILogger logger)
        {
            this.storagePath = storagePath;
            this.logger = logger;
            serializer = new JsonSerializer
            {
                Formatting = Formatting.Indented
            };
        }

        public void AddOrUpdateSession(string relativePath, string checksum)
        {
            try
            {
                ModifyLocked(jsonData =>
                {
                    if (jsonData.Sessions.TryGetValue(relativePath, out var value))
                    {
                        value.Checksum = checksum;
                        // Refreshing Access on every update moves the session away from the front
                        // of the eviction order.
                        value.Access = DateTime.UtcNow;
                    }
                    else
                    {
                        jsonData.Sessions[relativePath] = new AutoSaveSessionJson
                        {
                            RelativePath = relativePath,
                            Checksum = checksum,
                            Access = DateTime.UtcNow
                        };
                    }

                    if (jsonData.Sessions.Count > MaxSessionsCount)
                    {
                        // OrderBy sorts ascending by access time, so First is the least recently
                        // touched session.
                        var oldest = jsonData.Sessions.OrderBy(s => s.Value.Access).First();
                        jsonData.Sessions.Remove(oldest.Key);
                    }

                    // Always true, so the file is rewritten on both insert and update.
                    return true;
                });
            }
            catch (Exception ex)
            {
                logger.LogError("Adding auto save session failed!", ex);
            }
        }

        public AutoSaveSession GetSession(string relativePath)
        {
            try
            {
                var session = FindLocked(info =>
                {
                    if (info.Sessions.TryGetValue(relativePath, out var check))
                    {
                        // The returned session is built from the stored entry; a missing key
                        // yields null without writing anything.
                        return new AutoSaveSession(check.RelativePath, check.Checksum);
                    }

                    return null;
                });
                return session;
            }
            catch (Exception ex)
            {
                logger.LogError("Getting auto save session failed!", ex);
                return null;
            }
        }

        public void RemoveSession(string relativePath)
        {
            try
            {
                ModifyLocked(jsonData =>
                {
                    if (jsonData.Sessions.TryGetValue(relativePath, out var check))
                    {
                        // Removal uses the entry's stored RelativePath, which AddOrUpdateSession
                        // sets equal to the key.
                        jsonData.Sessions.Remove(check.RelativePath);
                        return true;
                    }

                    // Returning false skips the rewrite when the path was not present.
                    return false;
                });
            }
            catch (Exception ex)
            {
                logger.LogError("Remove auto save session failed!", ex);
            }
        }

        public void CleanInvalidAutoSessions(string rootPath)
        {
            try
            {
                ModifyLocked(jsonData =>
                {
                    var removed = false;
                    // ToList takes a snapshot, because removing from the dictionary while
                    // enumerating it would throw.
                    foreach (var session in jsonData.Sessions.ToList())
                    {
                        // Path.Combine returns RelativePath alone if it is rooted. A null
                        // RelativePath throws here, and the outer catch logs it without writing.
                        if (!File.Exists(Path.Combine(rootPath, session.Value.RelativePath)))
                        {
                            jsonData.Sessions.Remove(session.Key);
                            removed = true;
                        }
                    }

                    // The file is rewritten only if at least one entry was dropped.
                    return removed;
                });
            }
            catch (Exception ex)
            {
                logger.LogError("Clean auto save session failed!", ex);
            }
        }

        public void RemoveSession(string relativePath, string checksum)
        {
            try
            {
                ModifyLocked(jsonData =>
                {
                    // The checksum must also match, so an entry updated with a different checksum
                    // since then is kept.
                    if (jsonData.Sessions.TryGetValue(relativePath, out var check) && check.Checksum == checksum)
                    {
                        jsonData.Sessions.Remove(check.RelativePath);
                        return true;
                    }

                    return false;
                });
            }
            catch (Exception ex)
            {
                logger.LogError("Remove auto save session failed!", ex);
            }
        }

        #region Read-Write Handling

        /// <summary>
        /// Virtual so a subclass can supply another stream. PrepareStore runs first, so the folder
        /// exists before the file is opened.
        /// </summary>
        protected virtual Stream WaitForReadStream() => StreamHelper.WaitForReadStream(PrepareStore(), 50);

        protected virtual Stream WaitForReadWriteStream() => StreamHelper.WaitForReadWriteStream(PrepareStore(), 50);

        /// <summary>
        /// A failure to open the stream propagates to the public method's catch. Unreadable or
        /// empty content becomes an empty session list instead.
        /// </summary>
        private T FindLocked<T>(Func<AutoSaveSessionsJson, T> func)
        {
            using (var readLocked = WaitForReadStream())
            using (var reader = new StreamReader(readLocked))
            using (var jsonReader = new JsonTextReader(reader))
            {
                AutoSaveSessionsJson sessionsInfo;
                try
                {
                    sessionsInfo = serializer.Deserialize<AutoSaveSessionsJson>(jsonReader) ?? new AutoSaveSessionsJson();
                }
                catch (Exception ex)
                {
                    sessionsInfo = new AutoSaveSessionsJson();
                    logger.LogWarn("AutoSave sessions file is broken!", ex);
                }

                return func(sessionsInfo);
            }
        }

        /// <summary>
        /// Reading and writing share one open stream, so the update happens within a single open of
        /// the file.
        /// </summary>
        private void ModifyLocked(Func<AutoSaveSessionsJson, bool> modify)
        {
            using (var lockedStream = WaitForReadWriteStream())
            using (var reader = new StreamReader(lockedStream))
            using (var jsonReader = new JsonTextReader(reader))
            {
                AutoSaveSessionsJson sessionsInfo;
                try
                {
                    sessionsInfo = serializer.Deserialize<AutoSaveSessionsJson>(jsonReader) ?? new AutoSaveSessionsJson();
                }
                catch (Exception ex)
                {
                    logger.LogWarn("AutoSave sessions file is broken!", ex);
                    sessionsInfo = new AutoSaveSessionsJson();
                    // Truncating here means a broken file ends up empty even when the callback
                    // returns false and nothing is written.
                    ClearContent(lockedStream);
                }

                if (modify(sessionsInfo))
                {
                    using (var writer = new StreamWriter(lockedStream))
                    using (var jsonWriter = new JsonTextWriter(writer))
                    {
                        // The reader left the position at the end, so truncating and seeking to
                        // the start makes the new JSON replace the old content instead of
                        // appending to it.
                        ClearContent(lockedStream);
                        serializer.Serialize(jsonWriter, sessionsInfo);
                    }
                }
            }
        }

        private void ClearContent(Stream fileStream)
        {
            // An empty stream is already at position 0, so there is nothing to reset.
            if (fileStream.Length > 0)
            {
                fileStream.Seek(0, SeekOrigin.Begin);
                fileStream.SetLength(0);
            }
        }

        private string PrepareStore()
        {
            var directoryName = Path.GetDirectoryName(storagePath);
            // Creates any missing parent folders on first use.
            if (!Directory.Exists(directoryName))
                Directory.CreateDirectory(directoryName!);
            return storagePath;
        }

        #endregion

    }
}
