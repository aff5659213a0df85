/*
 * Wraps file watching behind events that use the System.IO delegate types; Start takes the path to
 * watch, Stop ends watching, and Dispose releases the watcher.
 */
using System;
using System.IO;
using JetBrains.Annotations;

namespace Synchronizer.FileSystem
{
    public interface IFileSystemWatcher : IDisposable
    {
        event FileSystemEventHandler Deleted;
        event FileSystemEventHandler Created;
        event FileSystemEventHandler Changed;
        event RenamedEventHandler Renamed;
        event ErrorEventHandler Error;
        void Start([NotNull] string path);
        void Stop();
    }
}
