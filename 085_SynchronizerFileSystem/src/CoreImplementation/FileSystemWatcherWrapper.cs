using System.IO;

namespace Synchronizer.FileSystem.CoreImplementation
{
    /// <summary>
    /// Watches a folder and everything below it for names, sizes and write times changing, and hands
    /// the watcher's events on as they come.
    /// </summary>
    public class FileSystemWatcherWrapper : IFileSystemWatcher
    {
        private const int BufferSize = 64 * 1024;

        private FileSystemWatcher watcher;

        public event FileSystemEventHandler Deleted;
        public event FileSystemEventHandler Created;
        public event FileSystemEventHandler Changed;
        public event RenamedEventHandler Renamed;
        public event ErrorEventHandler Error;

        /// <summary>
        /// A second Start watches the new path instead of the old one.
        /// </summary>
        public void Start(string path)
        {
            Stop();
            watcher = new FileSystemWatcher(path)
            {
                IncludeSubdirectories = true,
                InternalBufferSize = BufferSize,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite
            };
            watcher.Deleted += (sender, e) => Deleted?.Invoke(this, e);
            watcher.Created += (sender, e) => Created?.Invoke(this, e);
            watcher.Changed += (sender, e) => Changed?.Invoke(this, e);
            watcher.Renamed += (sender, e) => Renamed?.Invoke(this, e);
            watcher.Error += (sender, e) => Error?.Invoke(this, e);
            watcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
                watcher = null;
            }
        }

        public void Dispose() => Stop();
    }
}
