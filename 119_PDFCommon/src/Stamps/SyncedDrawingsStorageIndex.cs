/*
 * A drawing index stored in a file and shared between processes, with one entry per drawing
 * holding its id, sync status and cloud timestamp. Each change takes the account mutex, reloads
 * the file so other processes' edits survive, applies the change and saves, all inside the lock.
 * Adding or removing a drawing also starts the matching cloud upload or deletion, whose results
 * come back through FinalizeUploadAsync and FinalizeDeletionAsync.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using QuareFen.Core;
using QuareFen.Windows;

namespace PDFCommon.Stamps
{
    public class SyncedDrawingsStorageIndex : DrawingsStorageIndexBase, ISyncedDrawingsStorageIndex
    {
        #region properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<SyncedIndexEntry> Entries { get; internal set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override List<string> Paths
        {
            // Lists non-deleted drawings with the newest cloud timestamp first; entries still
            // pending upload have timestamp 0 and sort last.
            get { return Entries.Where(e => !e.Deleted).OrderByDescending(e => e.Timestamp).Select(e => e.Id).ToList(); }
        }

        public List<SyncedIndexEntry> DeletedEntries
        {
            get { return Entries.Where(e => e.Deleted).ToList(); }
        }

        public List<SyncedIndexEntry> PendingEntries
        {
            get { return Entries.Where(e => e.PendingSync).ToList(); }
        }
        #endregion

        #region ctors
        public SyncedDrawingsStorageIndex()
        {
            Entries = new List<SyncedIndexEntry>();
        }
        #endregion

        #region static methods
        /// <summary>
        /// Even loading runs under the mutex, on a worker thread; if the lock is not acquired the
        /// task yields null.
        /// </summary>
        public static Task<IDrawingsStorageIndex> LoadAsync(string path)
        {
            return Task.Run(() =>
            {
                return ExecuteLocked<IDrawingsStorageIndex>(
                    () => Load<SyncedDrawingsStorageIndex>(path)
                );
            });
        }
        #endregion

        #region private
        private void ExecuteLocked(Action method)
        {
            var mutex = SyncedDrawingsStorage.Instance.SyncMutex;
            // A false wait throws here, while the generic overload below returns default(T)
            // instead.
            if (!mutex.WaitOne(-1))
                throw new Exception("Could not acquire mutex for drawing storage write operation.");

            try
            {
                if (method != null)
                    method();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        private static T ExecuteLocked<T>(Func<T> method)
        {
            var mutex = SyncedDrawingsStorage.Instance.SyncMutex;
            if (!mutex.WaitOne(-1))
            {
                return default(T);
            }

            try
            {
                return method();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
        #endregion

        protected override void DoAddDrawing(string id)
        {
            ExecuteLocked(() =>
            {
                LoadMostRecentIndexContents();
                // Timestamp 0 marks the entry pending upload. It is saved before the upload
                // starts, and the upload is not awaited, so a failed upload leaves the entry
                // pending for the next sync.
                Entries.Add(new SyncedIndexEntry(id, 0));
                this.Save();
                SyncedDrawingsStorage.Instance.UploadDrawingAsync(id);
            });
        }

        private void LoadMostRecentIndexContents()
        {
            // Replaces the in-memory entries with the file's current contents. Callers run this
            // under the mutex before any change, so changes saved by another process are not
            // overwritten.
            var tempIndex = Load<SyncedDrawingsStorageIndex>(this.XamlFilePath);
            this.Entries.Clear();
            this.Entries.AddRange(tempIndex.Entries);
        }

        protected override void DoRemoveDrawing(string id)
        {
            // Lock failures thrown by ExecuteLocked, as well as errors in the body, are swallowed
            // here.
            try
            {
                ExecuteLocked(() =>
                {
                    LoadMostRecentIndexContents();
                    var entry = this.Entries.Find(e => e.Id.Equals(id));
                    if (entry == null)
                        return;

                    // An entry still pending upload never reached the cloud, so it is only marked
                    // locally; for any other entry the cloud deletion starts without waiting.
                    if (!entry.PendingUpload)
                        SyncedDrawingsStorage.Instance.DeleteDrawingFromCloudAsync(id, entry.Timestamp);

                    entry.MarkDeletedLocally();
                    this.Save();
                });
            }
            catch (Exception)
            {

            }
        }

        public Task AddEntriesAsync(List<SyncedIndexEntry> entries)
        {
            return Task.Run(() =>
            {
                ExecuteLocked(() =>
                {
                    // An empty list returns before reloading, so nothing is saved.
                    if (entries.Count < 1)
                        return;

                    LoadMostRecentIndexContents();
                    foreach (var cloudEntry in entries)
                    {
                        // Unknown ids are appended as given. A known id reported as deleted
                        // becomes deleted-from-cloud with that timestamp, and a known id still
                        // pending upload becomes synced; other known entries stay as they are.
                        // Example: local x pending upload with cloud x at 7 gives x synced at 7.
                        var currentEntry = this.Entries.Find(e => e.Id.Equals(cloudEntry.Id));
                        if (currentEntry == null)
                        {
                            //add entry
                            this.Entries.Add(cloudEntry);
                        }
                        else
                        {
                            if (cloudEntry.Deleted)
                                currentEntry.MarkDeletedFromCloud(cloudEntry.Timestamp);
                            else if (currentEntry.PendingUpload)
                                currentEntry.MarkSynced(cloudEntry.Timestamp);
                        }
                    }
                    this.Save();
                });
            });
        }

        public Task FinalizeUploadAsync(string id, long timestamp)
        {
            return Task.Run(() =>
            {
                ExecuteLocked(() =>
                {
                    LoadMostRecentIndexContents();
                    var entry = this.Entries.Find(e => e.Id.Equals(id));
                    if (entry == null)
                        return;

                    // If the drawing was removed while its upload was in flight, the cloud copy is
                    // deleted using the new timestamp. Nothing is saved on this path, so the entry
                    // stays pending deletion.
                    if (entry.PendingDeletionFromCloud)
                    {
                        SyncedDrawingsStorage.Instance.DeleteDrawingFromCloudAsync(id, timestamp);
                    }
                    else
                    {
                        entry.MarkSynced(timestamp);
                        this.Save();
                    }
                });
            });
        }

        public Task FinalizeDeletionAsync(string id, long timestamp)
        {
            return Task.Run(() =>
            {
                ExecuteLocked(() =>
                {
                    LoadMostRecentIndexContents();
                    var entry = this.Entries.Find(e => e.Id.Equals(id));
                    // Only an entry still pending deletion moves on; any other state is left
                    // untouched.
                    if (entry != null && entry.PendingDeletionFromCloud)
                    {
                        entry.MarkDeletedFromCloud(timestamp);
                        this.Save();
                    }
                });
            });
        }

        public SyncedIndexEntry Find(string id)
        {
            // Reads the in-memory entries without reloading or locking.
            return Entries.Find(e => e.Id.Equals(id));
        }
    }
}
