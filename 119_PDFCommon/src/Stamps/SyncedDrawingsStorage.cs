/*
 * Keeps a per-account drawing index in step with cloud storage. A lazily created singleton builds
 * a cross-process mutex named from the deployment type and the account id, and the synced index
 * locks it around each file change. A sync runs on a background task in a fixed order. It loads
 * the active index, pushes pending uploads and deletions, lists cloud items and downloads new or
 * changed ones. Then it removes the local files of deleted entries, and when the cloud holds
 * nothing it moves default-folder drawings into the account. Uploads and deletions report back to
 * the index so that entries leave their pending states.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QuareFen.Core;
using QuareFen.Windows;
using OfficeSuite.BrivoVia.Data;

namespace PDFCommon.Stamps
{
    internal class SyncedDrawingsStorage
    {
        private readonly string DrawingsSyncMutexName;
        private const int CloudDrawingsCheckContinuationMSec = 2000;

        private CrossProcessSynchronizationMutex _mutex;
        private List<Task> _pendingTasks;

        #region singleton
        private static SyncedDrawingsStorage instance = null;

        private SyncedDrawingsStorage()
        {
            var depType = DeploymentTypeDetector.DeploymentType;
            // Each deployment type gets its own base name, so different installs do not share one
            // lock.
            DrawingsSyncMutexName = depType.IsMicrosoftStore() ? "D9EFD091-1A51-46CB-B231-B91B26B04FCF" :
                depType.IsDesktop() ? "56330656-7B80-40A9-8134-9F9147ED3756" :
                "3C449B95-BDC1-4581-9089-95167F9ED3DA"; //APK

            Initialize();
        }

        private void Initialize()
        {
            // The mutex is only created while a user is logged in; until the login event calls
            // InitMutex again, SyncMutex stays null.
            InitMutex();
            _pendingTasks = new List<Task>();

            MiraLor.BrivoVia.BrivoVia.Instance.UserInfoChanged += BrivoVia_UserInfoChanged;
        }

        public static SyncedDrawingsStorage Instance
        {
            get
            {
                if (instance == null)
                    instance = new SyncedDrawingsStorage();
                return instance;
            }
        }
        #endregion

        #region public properties
        public bool IsLogged
        {
            get { return MiraLor.BrivoVia.BrivoVia.Instance.CurrentUser.IsLogged; }
        }

        public string AccountId
        {
            get { return MiraLor.BrivoVia.BrivoVia.Instance.CurrentUser.Account; }
        }

        public CrossProcessSynchronizationMutex SyncMutex
        {
            get { return _mutex; }
        }
        #endregion

        #region mutex
        private void InitMutex()
        {
            if (IsLogged)
                _mutex = new CrossProcessSynchronizationMutex(string.Format("{0}_{1}", DrawingsSyncMutexName, AccountId));
        }
        #endregion

        #region events
        private void BrivoVia_UserInfoChanged(object sender, MiraLor.EventArguments.UserInfoArgs userInfoArgs)
        {
            // Runs only on a login, where the old account is empty and the new one is not. A
            // logout, or a switch between two non-empty accounts, leaves the existing mutex in
            // place.
            if (!object.Equals(userInfoArgs.NewUser.Account, userInfoArgs.OldUser.Account) &&
                string.IsNullOrEmpty(userInfoArgs.OldUser.Account) && !string.IsNullOrEmpty(userInfoArgs.NewUser.Account))
            {
                InitMutex();
                // Forced so a new sync starts even while another is running; the returned task is
                // not awaited.
                SyncWithCloudAsync(true);
            }
        }
        #endregion

        private bool SyncPending
        {
            get { return _pendingTasks.Count > 0 ? _pendingTasks.Any(t => !t.IsCompleted) : false; }
        }

        #region sync with cloud
        private void SyncWithCloud()
        {
            if (!this.IsLogged)
                return;

            var indexTask = DrawingsStorageIndexFactory.LoadActiveIndexAsync();
            indexTask.Wait();
            var index = indexTask.Result as ISyncedDrawingsStorageIndex;
            // If the active index is not a synced one, there is nothing to sync.
            if (index == null)
                return;

            // Pending uploads go first so they receive cloud timestamps; the download step then
            // finds matching timestamps and skips those items.
            FinalizePendingActions(index);
            DownloadCloudSignatures(index);
        }

        public Task SyncWithCloudAsync(bool forceSync = false)
        {
            // The non-short-circuit | acts like || here: a new task starts when none is running or
            // when the call is forced. A forced call clears the list without stopping earlier
            // tasks, which keep running untracked.
            if (!SyncPending | forceSync)
            {
                _pendingTasks.Clear();
                _pendingTasks.Add(Task.Run(delegate ()
                {
                    SyncWithCloud();
                }));
            }
            // While a sync is running, callers get a task for that same run instead of starting a
            // second one.
            return Task.WhenAll(_pendingTasks);
        }

        private void CleanupDeletedFiles(List<SyncedIndexEntry> deletedEntries)
        {
            // DeletedEntries covers entries waiting for cloud deletion as well as those already
            // removed from the cloud; a file that cannot be deleted is left in place.
            if (deletedEntries == null || deletedEntries.Count < 1)
                return;

            foreach (var entry in deletedEntries)
            {
                var signatureFullPath = Path.Combine(DrawingsStoragePaths.Location.FullName, entry.Id);
                if (File.Exists(signatureFullPath))
                {
                    try
                    {
                        File.Delete(signatureFullPath);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// async void: DownloadCloudSignatures starts it without waiting, and no task exists
        /// through which its outcome could be observed.
        /// </summary>
        private async void ProcessAnonymousSignatures()
        {
            if (!this.IsLogged)
                return;

            var index = await DrawingsStorageIndexFactory.LoadActiveIndexAsync() as ISyncedDrawingsStorageIndex;
            if (index == null)
                return;

            var fromDir = DrawingsStoragePaths.DefaultPath;
            var toDir = DrawingsStoragePaths.UserAccountPath;
            var anonymousIndex = await DrawingsStorageIndexFactory.LoadIndexFile(
                DrawingsStoragePaths.DefaultIndexFilePath);

            if (anonymousIndex.Paths.Count < 1)
                return;

            var copiedSignatures = new List<string>();
            foreach (var signature in anonymousIndex.Paths)
            {
                try
                {
                    // File.Copy without overwrite throws if the target exists; that drawing, like
                    // any failed copy, is left out of the index update and the uploads.
                    File.Copy(Path.Combine(fromDir, signature), Path.Combine(toDir, signature));
                    copiedSignatures.Add(signature);
                }
                catch (Exception)
                { }
            }

            if (copiedSignatures.Count < 1)
                return;

            // Timestamp 0 makes each new entry pending upload, so an upload that fails below is
            // retried by the next sync's pending actions.
            await index.AddEntriesAsync(copiedSignatures.Select(s => new SyncedIndexEntry(s, 0)).ToList());
            foreach (var signature in copiedSignatures)
            {
                await UploadDrawingAsync(signature);
            }
        }

        private void DownloadCloudSignatures(ISyncedDrawingsStorageIndex syncedIndex)
        {
            var getRespTask = CloudStorageComm.GetStorageItemsAsync(
                new CloudStorageComm.GetPageFromStorageDelegate(MiraLor.BrivoVia.BrivoVia.Instance.Api.StorageBinList),
                MiraLor.BrivoVia.BrivoVia.Instance.UserAccount, MiraLor.BrivoVia.BrivoVia.Instance.UserToken, 0);
            getRespTask.Wait();

            var noCloudSignatures = true;
            foreach (var item in getRespTask.Result)
            {
                noCloudSignatures = false;

                // The rest of the key after the "PDF_SIGNATURE_" prefix is the local id. For
                // example, key "PDF_SIGNATURE_x" at timestamp 5 is skipped when local entry x also
                // has timestamp 5.
                var drawingId = item.Key.Substring("PDF_SIGNATURE_".Length);
                var entry = syncedIndex.Find(drawingId);
                if (entry != null && entry.Timestamp == item.Timestamp)
                    continue;

                var loadTask = CloudStorageComm.LoadSignaturesFromCloudAsync(new List<string> { item.Key });
                loadTask.Wait();
                // Keeps items with an empty value, or whose id is not among the index's visible
                // paths.
                var validSignatures = loadTask.Result.Where(
                    b => string.IsNullOrEmpty(b.Value) || !syncedIndex.Paths.Contains(CloudStorageComm.StripPrefixedCloudKey(b.Key))).ToList();

                if (validSignatures.Count > 0)
                {
                    List<SyncedIndexEntry> cloudEntries = null;
                    DrawingsStorage.StoreDownloadedDrawings(validSignatures, out cloudEntries);
                    syncedIndex.AddEntriesAsync(cloudEntries).Wait();
                }
            }

            CleanupDeletedFiles(syncedIndex.DeletedEntries);
            // Default-folder drawings are moved into the account only when the cloud listing
            // returned no items at all.
            if (noCloudSignatures)
                ProcessAnonymousSignatures();
        }

        private void FinalizePendingActions(ISyncedDrawingsStorageIndex syncedIndex)
        {
            var pendingUploads = syncedIndex.PendingEntries.Where(e => e.PendingUpload).ToList();
            if (pendingUploads.Count > 0)
            {
                foreach (var entry in pendingUploads)
                {
                    UploadDrawingAsync(entry.Id).Wait();
                }
            }

            // PendingEntries builds a new list on each read, so this read sees the statuses left
            // after the uploads above.
            var pendingDeletions = syncedIndex.PendingEntries.Where(e => e.PendingDeletionFromCloud).ToList();
            if (pendingDeletions.Count > 0)
            {
                foreach (var entry in pendingDeletions)
                {
                    DeleteDrawingFromCloudAsync(entry.Id, entry.Timestamp).Wait();
                }
            }
        }

        public Task UploadDrawingAsync(string id)
        {
            // Every exception is swallowed, so the task always completes without fault; an entry
            // whose upload failed keeps its pending-upload status for the next sync.
            return Task.Run(async () =>
            {
                try
                {
                    var drawing = DrawingsStorage.LoadDrawing(id, true);
                    if (drawing == null)
                        throw new Exception("Could not locate file of drawing to upload");

                    string signaturePngData = DrawingsSerialization.GetAndroidSignatureFromDrawing(drawing, id);
                    BinUpdateResult uploadResult = await CloudStorageComm.UpdateSignature(id, signaturePngData);
                    if (uploadResult.ResultCode == ResultCode.Success)
                    {
                        var syncedIndex = await DrawingsStorageIndexFactory.LoadActiveIndexAsync() as ISyncedDrawingsStorageIndex;
                        await syncedIndex.FinalizeUploadAsync(id, uploadResult.Timestamp);
                    }
                }
                catch (Exception)
                {

                }
            });
        }

        public Task DeleteDrawingFromCloudAsync(string id, long timestamp)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // A deletion uses the same update call as an upload, with a null body and the
                    // entry's timestamp.
                    var deleteResult = await CloudStorageComm.UpdateSignature(id, null, timestamp);
                    var syncedIndex = await DrawingsStorageIndexFactory.LoadActiveIndexAsync() as ISyncedDrawingsStorageIndex;

                    if (syncedIndex != null && deleteResult.ResultCode == ResultCode.Success)
                        await syncedIndex.FinalizeDeletionAsync(id, deleteResult.Timestamp);
                }
                catch (Exception)
                {

                }

                //delete local image
                try
                {
                    // The local file is deleted whether or not the cloud call succeeded; after a
                    // failure the entry stays pending deletion, and a later sync retries it.
                    File.Delete(Path.Combine(DrawingsStoragePaths.Location.FullName, id));
                }
                catch (Exception)
                {
                    
                }
            });
        }
        #endregion
    }
}
