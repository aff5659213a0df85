using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.FileSystem.CoreImplementation;

namespace OfficeSuite.Tests.Synchronizer.Engine
{
    /// <summary>
    /// The suite's FileSystemFacade, with the index node and volume read from Mono's POSIX layer
    /// (inode and device) where the facade opens a Windows handle, and no handle that keeps the sync folder from deletion: Mono runs the tests on Linux.
    /// </summary>
    internal sealed class UnixIndexFileSystemFacade : IFileSystemFacade
    {
        private static readonly MethodInfo GetEntry = Assembly
            .Load("Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756")
            .GetType("Mono.Unix.UnixFileSystemInfo").GetMethod("GetFileSystemEntry", BindingFlags.Public | BindingFlags.Static);

        private readonly FileSystemFacade facade = new FileSystemFacade();

        public FileInformation GetFileInformationByPath(string path, bool isDirectory)
        {
            object entry = GetEntry.Invoke(null, new object[] { path });
            long Read(string name) => (long)entry.GetType().GetProperty(name).GetValue(entry);
            return new FileInformation((ulong)Read("Inode"), (uint)Read("Device"), (ulong)Read("Length"));
        }

        public FileInformation GetFileInformationByFileInfo(IFileSystemInfo fileInfo) => GetFileInformationByPath(fileInfo.FullName, fileInfo is IDirectoryInfo);

        public bool DirectoryExists(string path) => facade.DirectoryExists(path);
        public bool FileExists(string path) => facade.FileExists(path);
        public bool FileOrDirectoryExists(string path) => facade.FileOrDirectoryExists(path);
        public IDirectoryInfo CreateDirectory(string path) => facade.CreateDirectory(path);
        public void MoveFile(string fromPath, string toPath) => facade.MoveFile(fromPath, toPath);
        public void MoveDirectory(string fromPath, string toPath) => facade.MoveDirectory(fromPath, toPath);
        public IFileInfo GetFileInfo(string path) => facade.GetFileInfo(path);
        public IDirectoryInfo GetDirectoryInfo(string path) => facade.GetDirectoryInfo(path);
        public IFileSystemInfo GetFileSystemInfo(string path) => facade.GetFileSystemInfo(path);
        public void DeleteFile(string path) => facade.DeleteFile(path);
        public void DeleteDirectoryRecursive(string path) => facade.DeleteDirectoryRecursive(path);
        public void MoveToRecycleBinOrDelete(string path) => facade.MoveToRecycleBinOrDelete(path);
        public void CopyFile(string fromPath, string toPath) => facade.CopyFile(fromPath, toPath);
        public void CopyFile(string fromPath, string toPath, bool overwrite) => facade.CopyFile(fromPath, toPath, overwrite);
        public Task<FileTimes> CopyFileAsync(string fromPath, string toPath, bool overwrite, CancellationToken ct) => facade.CopyFileAsync(fromPath, toPath, overwrite, ct);
        public bool HasEnoughSpace(string driveName, long size) => facade.HasEnoughSpace(driveName, size);
        public string GetPathRoot(string path) => facade.GetPathRoot(path);
        public bool IsFileTouched(string path, DateTime expectedLastWriteTimeUtc, long expectedLength) => facade.IsFileTouched(path, expectedLastWriteTimeUtc, expectedLength);
        public void CleanDirectory(string path) => facade.CleanDirectory(path);
        public void AppendFileAttributes(string path, FileAttributes attributes) => facade.AppendFileAttributes(path, attributes);
        public bool IsDirectoryEmpty(string path, IEnumerable<string> ignoredNames) => facade.IsDirectoryEmpty(path, ignoredNames);
        public bool IsFileLocked(string path, bool onlyReadAccess) => facade.IsFileLocked(path, onlyReadAccess);
        public bool IsDirectoryLocked(string path) => facade.IsDirectoryLocked(path);
        public long GetAvailableFreeSpace(string driveName) => facade.GetAvailableFreeSpace(driveName);
        public string GetFullPath(IFileSystemInfo fileSystemInfo) => facade.GetFullPath(fileSystemInfo);
        public string GetFullPath(string path) => facade.GetFullPath(path);
        // Linux locks no folder through an open handle; MainSyncFolder keeps none then.
        public SafeHandle PreventDirectoryDelete(string path) => null;
        public string GetFileName(string path) => facade.GetFileName(path);
        public IEnumerable<string> EnumerateFileSystemEntries(string searchPath, string searchPattern, Func<string, bool> ignoreFilter) => facade.EnumerateFileSystemEntries(searchPath, searchPattern, ignoreFilter);
        public IEnumerable<DirectoryData> EnumerateDirectoriesData(string searchPath, string searchPattern, Func<string, bool> ignoreFilter) => facade.EnumerateDirectoriesData(searchPath, searchPattern, ignoreFilter);
        public IEnumerable<string> EnumerateFiles(string path, string searchPattern) => facade.EnumerateFiles(path, searchPattern);
        public void UpdateShellItem(string path) { }
    }
}
