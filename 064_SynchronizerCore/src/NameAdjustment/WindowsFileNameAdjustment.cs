/*
 * Picks the local name for a cloud item so it can be stored under Windows beside existing entries.
 * AdjustNameIfUnsupportedForWindows first asks the synced-node repository for a node in the same
 * parent whose local name matches case-insensitively. When that name is taken, it appends " (n)"
 * counters checked against the repository. Otherwise, if the name is a reserved device name or
 * collides with an 8.3 short name, it appends counters checked against the disk.
 * GetFullPathAdjustedIfUnsupportedForWindows joins the result to the parent's local path under
 * rootPath.
 */
using Synchronizer.Common;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.Storage.Contracts;
using System;
using System.Text.RegularExpressions;
using IO = System.IO;

namespace Synchronizer.Core.NameAdjustment
{
    public class WindowsFileNameAdjustment
    {
        /// <summary>
        /// Counters run from 1 to 998. When all of them are taken, both search loops throw
        /// InvalidOperationException.
        /// </summary>
        private const int MaxAdjustedFileNamesCount = 999;

        private readonly IFileSystemFacade fileSystemFacade;
        private readonly ISyncedNodeRepository syncedNodeRepository;

        public WindowsFileNameAdjustment(
            IFileSystemFacade fileSystemFacade,
            ISyncedNodeRepository syncedNodeRepository)
        {
            this.fileSystemFacade = fileSystemFacade;
            this.syncedNodeRepository = syncedNodeRepository;
        }

        public string AdjustNameIfUnsupportedForWindows(string rootPath, string parentKey, string newCloudName, bool isDirectory)
        {
            var syncedNodeWithSameName = this.syncedNodeRepository.GetNodeByParentKeyAndLocalNameCaseInsensitive(parentKey, newCloudName);
            // Example: the cloud adds "Report.txt" while a synced "report.txt" exists. The names
            // differ in case, so the name counts as occupied and "Report (1).txt" is tried.
            if (this.IsNameOccupied(syncedNodeWithSameName, newCloudName, isDirectory))
            {
                int index;
                var fileNameWithoutExtension = IO.Path.GetFileNameWithoutExtension(newCloudName);
                var extension = IO.Path.GetExtension(newCloudName);
                for (index = 1; index < MaxAdjustedFileNamesCount; index++)
                {
                    var escapedName = GetEscapedFileName(fileNameWithoutExtension, index, extension);
                    syncedNodeWithSameName = this.syncedNodeRepository.GetNodeByParentKeyAndLocalNameCaseInsensitive(parentKey, escapedName);
                    // A counter name already held by a node for this same cloud name is reused, so
                    // repeated calls for one item keep returning the same name.
                    if (syncedNodeWithSameName == null || syncedNodeWithSameName.Cloud.Name.Equals(newCloudName, StringComparison.InvariantCulture))
                    {
                        return escapedName;
                    }
                }

                throw new InvalidOperationException("Too many files with same name adjusted");
            }

            // Reached only when no synced node occupies the name. The checks below look at the
            // real folder instead of the repository.
            var parentLocalPath = this.syncedNodeRepository.GetRelativeLocalPath(parentKey);
            var parentFullLocalPath = IO.Path.Combine(rootPath, parentLocalPath);
            if (this.IsReservedWindowsFileName(newCloudName) || this.IsConflictingTruncatedShortFileName(parentFullLocalPath, newCloudName))
            {
                newCloudName = this.AddPostfix(parentFullLocalPath, newCloudName);
            }

            return newCloudName;
        }

        public string GetFullPathAdjustedIfUnsupportedForWindows(string rootPath, string parentKey, string newCloudName, bool isDirectory)
        {
            var parentRelativePath = this.syncedNodeRepository.GetRelativeLocalPath(parentKey);
            var parentPath = IO.Path.Combine(rootPath, parentRelativePath);

            var fileName = this.AdjustNameIfUnsupportedForWindows(rootPath, parentKey, newCloudName, isDirectory);
            var absoluteFilePath = IO.Path.Combine(parentPath, fileName);
            return absoluteFilePath;
        }

        private static string GetEscapedFileName(string fileNameWithoutExtension, int escapeIndex, string extension)
        {
            var fileNameWithCounter = $"{fileNameWithoutExtension} ({escapeIndex})";

            var combinedLength = fileNameWithCounter.Length + extension.Length;
            // Names are capped at 255 characters by trimming the base name. Example: a
            // 250-character base with " (3)" and ".docx" gives 259, so 4 characters are cut and
            // the result is exactly 255.
            if (combinedLength > 255)
            {
                var excessLength = combinedLength - 255;

                fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, fileNameWithoutExtension.Length - excessLength);
                fileNameWithCounter = $"{fileNameWithoutExtension} ({escapeIndex})";
            }

            return fileNameWithCounter + extension;
        }

        private bool IsConflictingTruncatedShortFileName(string parentLocalPath, string name)
        {
            var filenameWithoutExtension = IO.Path.GetFileNameWithoutExtension(name);
            var extension = IO.Path.GetExtension(name);

            // Matches the 8.3 short-name shape, for example "REPORT~1.TXT": exactly 8 base
            // characters containing a tilde and no space, and an extension of at most 4 characters
            // counting the dot.
            if (filenameWithoutExtension?.Length == 8 &&
                extension?.Length <= 4 &&
                filenameWithoutExtension.Contains("~") &&
                !filenameWithoutExtension.Contains(" "))
            {
                var newCloudAbsolutePath = IO.Path.Combine(parentLocalPath, name);
                if (!this.fileSystemFacade.FileOrDirectoryExists(newCloudAbsolutePath))
                {
                    return false;
                }

                var fullPath = this.fileSystemFacade.GetFullPath(newCloudAbsolutePath);
                // True when the file name in the facade's full path differs from name. A path that
                // does not exist has already returned false.
                return IO.Path.GetFileName(fullPath) != name;
            }

            return false;
        }

        private string AddPostfix(string parentFullLocalPath, string name)
        {
            var index = 1;
            var filenameWithoutExtension = IO.Path.GetFileNameWithoutExtension(name);
            var extension = IO.Path.GetExtension(name);
            for (; index < MaxAdjustedFileNamesCount; index++)
            {
                var escapedName = GetEscapedFileName(filenameWithoutExtension, index, extension);
                var escapedLocalPath = IO.Path.Combine(parentFullLocalPath, escapedName);
                // Unlike the occupied-name loop, this loop checks only the disk, not the
                // repository.
                if (!this.fileSystemFacade.FileOrDirectoryExists(escapedLocalPath))
                {
                    return escapedName;
                }
            }

            throw new InvalidOperationException("Too many files with same name adjusted");
        }

        private bool IsNameOccupied(SyncedNode syncedNodeWithSameName, string newCloudName, bool isDirectory)
        {
            if (syncedNodeWithSameName == null)
            {
                return false;
            }

            // A node whose cloud and local names already differ holds an adjusted local name, so
            // that name is always treated as taken.
            if (syncedNodeWithSameName.Cloud.Name != syncedNodeWithSameName.Local.Name)
            {
                return true;
            }

            // Otherwise the name is free only for an exact, case-sensitive match of the same kind,
            // file or directory.
            return !syncedNodeWithSameName.Local.Name.Equals(newCloudName, StringComparison.InvariantCulture) ||
                   !(syncedNodeWithSameName.IsDirectory == isDirectory);
        }

        private bool IsReservedWindowsFileName(string fileName)
        {
            var filenameWithoutExtension = IO.Path.GetFileNameWithoutExtension(fileName);
            if (string.IsNullOrEmpty(filenameWithoutExtension))
            {
                return false;
            }

            // Tested against the name without its extension, so "con.txt" and "COM1.log" are
            // caught. The \d allows a single digit only, and COM0 and LPT0 also match.
            var regex = new Regex("^(PRN|AUX|NUL|CON|COM\\d|LPT\\d)$", RegexOptions.IgnoreCase);

            return regex.IsMatch(filenameWithoutExtension);
        }
    }
}
