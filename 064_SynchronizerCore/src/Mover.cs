/*
 * Moves the sync root folder to a new location and keeps stored data in line with it. Move rejects
 * an existing target, then chooses a path by comparing drive roots. On the same drive the folder
 * is moved in one call and the account path is rewritten. On another drive every entry is copied,
 * the synced node repository gets the new index numbers, and only then is the old root sent to the
 * recycle bin or deleted. Failures reach the caller as MoveRootFolderException with a
 * MoveFailReason, or as DeleteOldRootFolderException when only that final removal fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NativeWrappers.FileOperation.Exceptions;
using Synchronizer.Common.EventArguments;
using Synchronizer.Common.ReservedNames;
using Synchronizer.Core.Enums;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.ReservedNames;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Extensions;
using Synchronizer.Storage;
using Synchronizer.Storage.Contracts;

namespace Synchronizer.Core
{
    public class Mover
    {
        private readonly IFileSystemFacade fileSystemFacade;
        private readonly ISyncedNodeRepository syncedNodeRepository;
        private readonly IAccountInfoRepository accountInfoRepository;
        private readonly IReservedFileSystemNames reservedNames;
 
        public Mover(IFileSystemFacade fileSystemFacade, ISyncedNodeRepository syncedNodeRepository, IAccountInfoRepository accountInfoRepository)
        {
            this.fileSystemFacade = fileSystemFacade;
            this.syncedNodeRepository = syncedNodeRepository;
            this.accountInfoRepository = accountInfoRepository;
            // Reserved names are filtered out of both the first enumeration and the final check
            // for new entries, so the two lists can be compared.
            this.reservedNames = new ReservedFileSystemNames();
        }
 
        public event EventHandler<MoveProgressEventArgs> Progress;
 
        public async Task Move(string currentPath, string newPath, CancellationToken ct)
        {
            // Checked before anything is touched, so an existing file or folder at newPath fails
            // the move with nothing changed.
            if (this.fileSystemFacade.FileOrDirectoryExists(newPath))
            {
                throw new MoveRootFolderException(MoveFailReason.NewDirectoryExists);
            }
 
            var newDrive = this.fileSystemFacade.GetPathRoot(newPath);
            var currentDrive = this.fileSystemFacade.GetPathRoot(currentPath);
 
            // Roots are compared case-insensitively, so C:\ and c:\ count as the same drive.
            if (newDrive.Equals(currentDrive, StringComparison.OrdinalIgnoreCase))
            {
                // A synchronous call; this branch is not followed by any removal of the old
                // folder.
                this.MoveToSameDrive(currentPath, newPath, ct);
            }
            else
            {
                await this.MoveToDifferentDrive(currentPath, newPath, ct);
 
                // Reached only after a full copy and repository update, so a failure here leaves
                // the new root complete and is reported as DeleteOldRootFolderException rather
                // than as a move failure.
                try
                {
                    if (this.fileSystemFacade.DirectoryExists(currentPath))
                    {
                        this.fileSystemFacade.MoveToRecycleBinOrDelete(currentPath);
                    }
                }
                catch (SystemException ex)
                {
                    throw new DeleteOldRootFolderException("Delete old root folder failed", ex);
                }
                catch (ShellOperationException ex)
                {
                    throw new DeleteOldRootFolderException("Delete old root folder failed", ex);
                }
            }
        }
 
        protected virtual void OnProgress(int current, int total)
        {
            Progress?.Invoke(this, new MoveProgressEventArgs(current, total));
        }
 
        /// <summary>
        /// Returns true when the folder is gone afterwards, whether removed now or never there, and
        /// false when removal throws SystemException or ShellOperationException.
        /// </summary>
        private bool TryDeleteFolder(string path)
        {
            try
            {
                if (this.fileSystemFacade.DirectoryExists(path))
                {
                    this.fileSystemFacade.MoveToRecycleBinOrDelete(path);
                }

                return true;
            }
            catch (SystemException)
            {
                return false;
            }
            catch (ShellOperationException)
            {
                return false;
            }
        }
 
        /// <summary>
        /// Reports 0 of 1 before the move and 1 of 1 only after the account path is saved;
        /// cancellation is checked once, before the move.
        /// </summary>
        private void MoveToSameDrive(string currentPath, string newPath, CancellationToken ct)
        {
            try
            {
                this.OnProgress(0, 1);
                ct.ThrowIfCancellationRequested();
                this.fileSystemFacade.MoveDirectory(currentPath, newPath);
 
                // A false result here fails the move with UpdateSystemDataFailed after the folder
                // has already moved.
                if (!this.UpdateAccountInfoPath(newPath))
                {
                    throw new MoveRootFolderException(MoveFailReason.UpdateSystemDataFailed);
                }
 
                this.OnProgress(1, 1);
            }
            catch (ShellOperationException ex) when (ex.IsNoAccess())
            {
                // The filtered shell catch and UnauthorizedAccessException come first because
                // UnauthorizedAccessException is a SystemException; any other shell error falls
                // through to the last catch as a file-in-use failure.
                throw new MoveRootFolderException(MoveFailReason.NoAccessToExisting, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new MoveRootFolderException(MoveFailReason.NoAccessToExisting, ex);
            }
            catch (SystemException ex)
            {
                throw new MoveRootFolderException(MoveFailReason.FileIsOpenenedByOtherProcess, ex);
            }
            catch (ShellOperationException ex)
            {
                throw new MoveRootFolderException(MoveFailReason.FileIsOpenenedByOtherProcess, ex);
            }
        }
 
        /// <summary>
        /// Reads, edits and writes back the stored account info, returning Write's result, or false
        /// on any exception so the caller maps every failure to one reason.
        /// </summary>
        private bool UpdateAccountInfoPath(string newPath)
        {
            try
            {
                var account = this.accountInfoRepository.Read();
                account.Path = newPath;
                return this.accountInfoRepository.Write(account);
            }
            catch (Exception)
            {
                return false;
            }
        }
 
        /// <summary>
        /// Enumerates the entries, totals their sizes, checks free space and creates the new root.
        /// It then copies every entry while recording each new index number by relative path, and
        /// finally checks that nothing new appeared before handing the map to the repository. Every
        /// catch below removes the partly built new root and rethrows, so this method returns
        /// normally only after the repository update.
        /// </summary>
        private async Task MoveToDifferentDrive(string currentRootPath, string newRootPath, CancellationToken ct)
        {
            List<DirectoryData> allDirs;
 
            try
            {
                allDirs = this.fileSystemFacade.EnumerateDirectoriesData(currentRootPath, "*.*", fileOrDirName => this.reservedNames.IsReserved(fileOrDirName)).ToList();
            }
            catch (UnauthorizedAccessException e)
            {
                throw new MoveRootFolderException(MoveFailReason.NoAccessToExisting, e);
            }
            catch (SystemException e)
            {
                throw new MoveRootFolderException(MoveFailReason.FileCannotBeCopied, e);
            }
 
            var driveName = this.fileSystemFacade.GetPathRoot(newRootPath);
            var allEntries = new List<string>();
            foreach (var dirData in allDirs)
            {
                // The root itself is left out of the entry list, but its files are kept. For
                // example, a root holding one file and a subfolder A with two files gives four
                // entries: the file, A, and A's two files.
                if (dirData.Path != currentRootPath)
                {
                    allEntries.Add(dirData.Path);
                }
 
                allEntries.AddRange(dirData.FilePaths);
            }
 
            // Directory entries are in the list passed for sizing too; only entries whose info
            // reports Exists add their Length.
            var totalSizeBytes = await this.GetFilesSize(allEntries, ct);
 
            if (!this.fileSystemFacade.HasEnoughSpace(driveName, totalSizeBytes))
            {
                throw new MoveRootFolderException(MoveFailReason.NotEnoughSpace);
            }
 
            FileInformation newFolderSystemInformation;
            try
            {
                this.fileSystemFacade.CreateDirectory(newRootPath);
                newFolderSystemInformation = this.fileSystemFacade.GetFileInformationByPath(newRootPath, true);
            }
            catch (SystemException e)
            {
                // A creation or lookup failure tries to remove whatever was created; the bool
                // passed is true when that removal failed.
                throw new MoveRootFolderException(MoveFailReason.NoAccessToNewDirectory, !this.TryDeleteFolder(newRootPath), e);
            }
 
            // With the four-entry example, progress runs from 0/4 to 4/4, one step per directory
            // or file copied.
            this.OnProgress(0, allEntries.Count);
            var movedCount = 0;
            try
            {
                var relativePathIndexDictionary = new Dictionary<string, ulong>();
                // Orders the items by the length of their ToString text, shortest first; List.Sort
                // is not stable, so items of equal length keep no set order.
                allDirs.Sort(this.ComparisonByStringLengthAscending);
                foreach (var dirData in allDirs)
                {
                    if (dirData.Path != currentRootPath)
                    {
                        // Copied directories are recorded in the map just like files; the root is
                        // skipped because newRootPath already exists.
                        await this.CopyEntry(currentRootPath, dirData.Path, newRootPath, relativePathIndexDictionary, ct);
                        this.OnProgress(++movedCount, allEntries.Count);
                    }

                    // Sorts the files within each directory by path length, shortest first, before
                    // copying them.
                    dirData.FilePaths.Sort(this.ComparisonByStringLengthAscending);
                    foreach (var filePath in dirData.FilePaths)
                    {
                        await this.CopyEntry(currentRootPath, filePath, newRootPath, relativePathIndexDictionary, ct);
                        this.OnProgress(++movedCount, allEntries.Count);
                    }
                }
 
                // Only additions are detected: any entry under the old root whose relative path
                // was not copied fails the move, while entries removed in the meantime are not
                // noticed.
                if (this.CheckForNewFilesAppearedWhileMoving(currentRootPath, relativePathIndexDictionary))
                {
                    throw new MoveRootFolderException(MoveFailReason.NewFileAppearedWhileMoving);
                }

                // Receives the new root's index number and volume plus the relative path map; if
                // it throws, a catch below also removes the new root.
                this.syncedNodeRepository.UpdateDataForMovedRootFolder(
                    newRootPath, newFolderSystemInformation.IndexNode, newFolderSystemInformation.Volume, relativePathIndexDictionary);
            }
            catch (MoveRootFolderException ex)
            {
                // Keeps the original reason, so failures thrown inside this try, such as
                // NewFileAppearedWhileMoving, are not relabelled by the broader catches below.
                TryDeleteFolderAndThrow(newRootPath, ex.FailReason, ex.InnerException);
            }
            catch (System.IO.IOException ex) when (ex.IsNotEnoughDiskSpace())
            {
                // strange case
                // maybe space is taken at the time, we use or the moment just before we check whether there is enough space on the drive
                TryDeleteFolderAndThrow(newRootPath, MoveFailReason.NotEnoughSpace, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                TryDeleteFolderAndThrow(newRootPath, MoveFailReason.NoAccessToExisting, ex);
            }
            catch (OperationCanceledException ex)
            {
                // OperationCanceledException is a SystemException, so it must be caught before the
                // general case to be reported as Cancelled.
                TryDeleteFolderAndThrow(newRootPath, MoveFailReason.Cancelled, ex);
            }
            catch (SystemException ex)
            {
                TryDeleteFolderAndThrow(newRootPath, MoveFailReason.FileCannotBeCopied, ex);
            }
            catch (Exception ex)
            {
                TryDeleteFolderAndThrow(newRootPath, MoveFailReason.UnexpectedNotFatalError, ex);
            }
        }
 
        private int ComparisonByStringLengthAscending(object x, object y)
        {
            // Returns the difference of the two lengths: negative when x is shorter and zero when
            // the lengths are equal.
            return x.ToString().Length - y.ToString().Length;
        }

        /// <summary>
        /// Always throws; the bool passed is true when the partial new root could not be removed.
        /// </summary>
        private void TryDeleteFolderAndThrow(string newPath, MoveFailReason failReason, Exception innerException)
        {
            var folderDeleted = TryDeleteFolder(newPath);
            throw new MoveRootFolderException(failReason, !folderDeleted, innerException);
        }
 
        private string GetRelativePath(string fullPath, string rootPath)
        {
            // Removes every occurrence of rootPath and trims backslashes; for example, root
            // C:\Sync and entry C:\Sync\Docs\a.txt give Docs\a.txt.
            return fullPath.Replace(rootPath, string.Empty).Trim('\\');
        }
 
        /// <summary>
        /// Creates a directory or copies a file at the matching spot under newPath, then reads the
        /// new entry's index number; an entry that vanished before copying fails with
        /// FileCannotBeCopied.
        /// </summary>
        private async Task CopyEntry(string currentRootPath, string entryPath, string newPath, Dictionary<string, ulong> relativePathIndexDictionary, CancellationToken ct)
        {
            var relativePath = this.GetRelativePath(entryPath, currentRootPath);
            var newEntryPath = System.IO.Path.Combine(newPath, relativePath);
            var isDirectory = false;
            if (this.fileSystemFacade.DirectoryExists(entryPath))
            {
                this.fileSystemFacade.CreateDirectory(newEntryPath);
                isDirectory = true;
            }
            else if (this.fileSystemFacade.FileExists(entryPath))
            {
                // The token only keeps the copy from starting; once running, the copy is not
                // cancelled by it.
                await Task.Run(() => this.fileSystemFacade.CopyFile(entryPath, newEntryPath, false), ct);
            }
            else
            {
                throw new MoveRootFolderException(MoveFailReason.FileCannotBeCopied);
            }
 
            var fileInformation = this.fileSystemFacade.GetFileInformationByPath(newEntryPath, isDirectory);
            // Dictionary.Add throws ArgumentException on a repeated relative path, which the
            // caller's SystemException catch maps to FileCannotBeCopied.
            relativePathIndexDictionary.Add(relativePath, fileInformation.IndexNode);
        }
 
        private bool CheckForNewFilesAppearedWhileMoving(string currentRootPath, Dictionary<string, ulong> relativePathIndexDictionary)
        {
            var foundFiles = this.fileSystemFacade.EnumerateFileSystemEntries(currentRootPath, "*.*", fileOrDirName => this.reservedNames.IsReserved(fileOrDirName)).ToList();
            foreach (var file in foundFiles)
            {
                var relativePath = this.GetRelativePath(file, currentRootPath);
                if (!relativePathIndexDictionary.ContainsKey(relativePath))
                {
                    return true;
                }
            }

            return false;
        }
 
        /// <summary>
        /// Sums the sizes on a thread-pool thread and checks the token before each entry.
        /// </summary>
        private async Task<long> GetFilesSize(List<string> allEntries, CancellationToken ct)
        {
            try
            {
                return await Task.Run(
                         () =>
                         {
                             long totalSizeBytes = 0;
                             foreach (var entry in allEntries)
                             {
                                 ct.ThrowIfCancellationRequested();
                                 var fileInfo = this.fileSystemFacade.GetFileInfo(entry);
                                 if (fileInfo.Exists)
                                 {
                                     totalSizeBytes += fileInfo.Length;
                                 }
                             }
                             return totalSizeBytes;
                         }, ct);
            }
            catch (OperationCanceledException e)
            {
                // Cancellation is caught first because OperationCanceledException is also a
                // SystemException.
                throw new MoveRootFolderException(MoveFailReason.Cancelled, e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new MoveRootFolderException(MoveFailReason.NoAccessToExisting, e);
            }
            catch (SystemException e)
            {
                throw new MoveRootFolderException(MoveFailReason.FileCannotBeCopied, e);
            }
        }
    }
}
