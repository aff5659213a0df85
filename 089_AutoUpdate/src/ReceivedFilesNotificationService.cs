using System;
using System.IO;
using System.Threading.Tasks;
using ApplcationsExtensions;
using AutoUpdate.Notifications;
using QuareFen.Logging;

namespace AutoUpdate
{
    /// <summary>
    /// Watches a folder (the user's Downloads) and tells of each document that arrives there which a
    /// suite program opens: a toast with the file's name and folder. (A tap on the updater's toasts
    /// opens a web link, with the account's code when signed in, so it carries no file.)
    /// </summary>
    public class ReceivedFilesNotificationService
    {
        private const string TAG = nameof(ReceivedFilesNotificationService);

        private readonly string folder;
        private FileSystemWatcher watcher;

        public ReceivedFilesNotificationService(string folder)
        {
            this.folder = folder;
        }

        public Task Start()
        {
            watcher = new FileSystemWatcher(folder) { IncludeSubdirectories = false };
            watcher.Created += (sender, e) => OnFileArrived(e.FullPath);
            // Browsers write a download under a temporary name and rename it when it is complete.
            watcher.Renamed += (sender, e) => OnFileArrived(e.FullPath);
            watcher.EnableRaisingEvents = true;
            return Task.CompletedTask;
        }

        public void Stop()
        {
            watcher?.Dispose();
            watcher = null;
        }

        internal void OnFileArrived(string path)
        {
            if (!OfficeSuiteApplications.IsSupportedExtension(Path.GetExtension(path)))
            {
                return;
            }

            try
            {
                new OfficeSuiteToastNotification(new ToastNotificationDetails(Path.GetFileName(path), folder)).Show();
            }
            catch (Exception ex)
            {
                Log.WriteRelease(TAG, $"Failed to show the received file notification: {ex}");
            }
        }
    }
}
