/*
 * Keeps a temporary copy of the document's current file in step with the open document, in the
 * background. The constructor copies the file, creates a temporary directory, and has the main
 * document build an auto-save manager over both. Sync runs SyncImpl on a worker thread only when
 * the manager reports pending changes, and logs any failure. SyncAndStop waits for a running sync,
 * does one last sync if needed, then disposes the manager and both temporary items, so it must be
 * the final call.
 */
using System.IO;
using System.Threading.Tasks;
using WordApp.Utils;

namespace WordApp.ViewModels
{
    public class LocalAutoSaveFileSyncronizer
    {
        public delegate Task SaveFileHandler(string filePath);

        readonly quarefen.wordbe.WBELocalAutoSaveManager _manager;
        readonly WordDocumentViewModel _documentViewModel;
        readonly TempFile _tempFileCopy;
        readonly TempFile _tempDirectory;
        Task _syncTask = null;

        /// <summary>
        /// Saves through the manager first, then passes the copy to the view model only if that
        /// copy exists on disk.
        /// </summary>
        async Task SyncImpl()
        {
            _manager?.syncAndSave();

            if (File.Exists(_tempFileCopy.FilePath))
            {
                await _documentViewModel.UpdateTelreZoFileContent(_tempFileCopy.FilePath);
            }
        }

        public LocalAutoSaveFileSyncronizer(WordDocumentViewModel documentVM)
        {
            _documentViewModel = documentVM;
            _tempFileCopy = TempFile.CreateCopyOf(documentVM.CurrentFile.FilePath);
            _tempDirectory = TempFile.CreateTempDirectory();

            _manager = documentVM.MainWordDocument.createLocalAutoSaveManager(_tempFileCopy.FilePath, _tempDirectory.FilePath);
        }

        public async void Sync()
        {
            // _syncTask acts as a busy flag: a call made while a sync is running returns at once
            // instead of starting a second one.
            if (_syncTask != null || !_manager.needsSync())
            {
                return;
            }

            _syncTask = Task.Run((System.Func<System.Threading.Tasks.Task>)SyncImpl);
            try
            {
                await _syncTask;
            }
            catch (System.Exception ex)
            {
                QuareFen.Logging.Log.WriteRelease(nameof(LocalAutoSaveFileSyncronizer), $"Sync failed with exception: {ex}");
            }
            // Cleared whether the sync succeeded or threw, so the next Sync call can start a new
            // one.
            _syncTask = null;
        }

        public async Task SyncAndStop()
        {
            if (_syncTask != null)
            {
                await _syncTask;
            }
            if (_manager.needsSync())
            {
                await Task.Run((System.Func<System.Threading.Tasks.Task>)SyncImpl);
            }
            // Runs only after the last sync has finished, since SyncImpl writes through the
            // manager into these temporary paths.
            _manager.Dispose();
            _tempFileCopy.Dispose();
            _tempDirectory.Dispose();
        }
    }
}
