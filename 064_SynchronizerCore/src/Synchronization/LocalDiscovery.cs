/*
 * Builds LocalNode records for entries under the sync user's root, either by scanning every entry
 * or by checking a list of reported changes against what is now on disk. Both public methods run
 * on the thread pool and send each existing path through GenerateLocalNode, which reads
 * file-system info, picks a cloud-relative path from the last synced node map, hashes new or
 * changed files and links each node to its parent. A per-call dictionary of directories, keyed by
 * cloud path, lets a child find a parent that was handled earlier in the same pass; otherwise the
 * parent is read from disk. A reported change that disagrees with the disk raises
 * LocalDiscoveryException, and an entry that vanishes or changes while being read raises
 * NodeSpoiledException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Synchronizer.Common;
using Synchronizer.Common.Extensions;
using Synchronizer.Core.Data;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.ReservedNames;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.FileSystem.Extensions;
using Synchronizer.FileSystem.FilesHashing;

namespace Synchronizer.Core.Synchronization
{
    public class LocalDiscovery : ILocalDiscovery
    {
        /// <summary>
        /// Its IsReserved check is passed to the full-scan enumeration as the per-name predicate.
        /// </summary>
        private readonly ReservedFileSystemNames reservedNames;
        private readonly ISyncUser syncUser;
        private readonly IFileSystemFacade fileSystemFacade;
        private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;
        /// <summary>
        /// One calculator instance is reused for every file hashed by this discovery object.
        /// </summary>
        private readonly ChecksumCalculator checksumCalculator;


        public LocalDiscovery(ISyncUser syncUser, IFileSystemFacade fileSystemFacade, QuareFen.Core.Contracts.Interfaces.ILogger logger)
        {
            this.reservedNames = new ReservedFileSystemNames();
            this.syncUser = syncUser;
            this.fileSystemFacade = fileSystemFacade;
            this.logger = logger;

            this.checksumCalculator = new ChecksumCalculator();
        }


        /// <summary>
        /// Full scan with the "*.*" pattern from RootPath; the token both cancels a task that has
        /// not started yet and is checked for each entry, and the result's delete list is always
        /// empty.
        /// </summary>
        public Task<LocalNodesDiscoveryResult> GetAllNodes(LocalNodesMap syncedLocalNodesMap, CancellationToken ct)
        {
            return Task.Run(() =>
                {
                    var allPaths = fileSystemFacade.EnumerateFileSystemEntries(this.syncUser.RootPath, "*.*", (fileOrDirName) => this.reservedNames.IsReserved(fileOrDirName));
                    return this.GetLocalNodesFromPaths(allPaths, syncedLocalNodesMap, ct);
                }, ct
            );
        }

        /// <summary>
        /// Checks each reported change against the disk; the result holds nodes for paths that
        /// exist and relative paths for deletions and for the old locations of moves.
        /// </summary>
        public Task<LocalNodesDiscoveryResult> GetNodesByChanges(IEnumerable<LocalChangeDiscovery> localChangeDiscoveries, LocalNodesMap syncedLocalNodesMap, CancellationToken ct)
        {
            return Task.Run(
                () =>
                {
                    return this.GetLocalNodesFromDiscoveryChanges(localChangeDiscoveries, syncedLocalNodesMap, ct);
                }, ct
            );
        }


        private LocalNodesDiscoveryResult GetLocalNodesFromDiscoveryChanges(IEnumerable<LocalChangeDiscovery> localChangeDiscoveries, LocalNodesMap syncedLocalNodesMap, CancellationToken ct)
        {
            // Holds only the directories found in this call, keyed by cloud path, so that later
            // children can take their parent's index node and volume from it.
            var pathMap = new Dictionary<string, LocalNode>();
            var nodeList = new List<LocalNode>();
            // A set, so a path reported as deleted twice, or deleted and also the source of a
            // move, appears once in the result.
            var relativeDeletePaths = new HashSet<string>();
            // Keyed by full path, so a path named by several changes (for example created and then
            // modified) yields only one node.
            var nodesCache = new HashSet<string>();

            foreach (LocalChangeDiscovery localChangeDiscovery in localChangeDiscoveries)
            {
                ct.ThrowIfCancellationRequested();

                bool isFileOrDirectoryExists = this.fileSystemFacade.FileOrDirectoryExists(localChangeDiscovery.FullPath);

                // A delete whose target still exists, or a non-delete whose target is missing,
                // aborts the whole batch instead of skipping that change.
                if (isFileOrDirectoryExists && localChangeDiscovery.IsDelete)
                {
                    throw new LocalDiscoveryException($"File/Dir at {localChangeDiscovery.FullPath} exists, but should be deleted");
                }

                if (!isFileOrDirectoryExists && !localChangeDiscovery.IsDelete)
                {
                    throw new LocalDiscoveryException($"File/Dir at {localChangeDiscovery.FullPath} does not exist");
                }

                if (isFileOrDirectoryExists)
                {
                    if (localChangeDiscovery.IsMoveOrRename)
                    {
                        // The source of a move must already be gone; its relative path is then
                        // recorded as a deletion so the old location is removed.
                        if (this.fileSystemFacade.FileOrDirectoryExists(localChangeDiscovery.OldFullPath))
                        {
                            throw new LocalDiscoveryException($"File/Dir at {localChangeDiscovery.FullPath} exists, but should be renamed/moved");
                        }
                        var relativePath = this.syncUser.GetRelativePath(localChangeDiscovery.OldFullPath);
                        relativeDeletePaths.Add(relativePath);
                    }

                    // The duplicate check comes after the move handling, so each repeated move
                    // still records its old path; the set removes the copy.
                    var alreadyAdded = nodesCache.Contains(localChangeDiscovery.FullPath);
                    if (!alreadyAdded)
                    {
                        var node = this.GenerateLocalNode(localChangeDiscovery.FullPath, syncedLocalNodesMap, pathMap, ct);

                        // Only checked when the change carries an index node; a mismatch means a
                        // different file or directory now sits at that path.
                        if (localChangeDiscovery.IndexNode.HasValue && node.IndexNode != localChangeDiscovery.IndexNode.Value)
                        {
                            throw new LocalDiscoveryException($"File/Dir at {localChangeDiscovery.FullPath} has different index node than when it was discovered");
                        }
                        nodeList.Add(node);
                        nodesCache.Add(localChangeDiscovery.FullPath);
                    }
                }
                else
                {
                    // Deleted entries get no node, because there is nothing on disk to read; only
                    // their relative path is kept.
                    var relativePath = this.syncUser.GetRelativePath(localChangeDiscovery.FullPath);
                    relativeDeletePaths.Add(relativePath);
                }
            }
            // The set becomes a list, so the order of the delete paths follows no defined rule.
            return new LocalNodesDiscoveryResult(nodeList, new List<string>(relativeDeletePaths));
        }

        private LocalNodesDiscoveryResult GetLocalNodesFromPaths(IEnumerable<string> paths, LocalNodesMap syncedLocalNodesMap, CancellationToken ct)
        {
            var pathMap = new Dictionary<string, LocalNode>();
            var nodeList = new List<LocalNode>();

            foreach (var fullPath in paths)
            {
                ct.ThrowIfCancellationRequested();

                // An entry that disappeared between enumeration and this check fails the whole
                // scan rather than being skipped.
                if (this.fileSystemFacade.FileOrDirectoryExists(fullPath))
                {
                    var node = this.GenerateLocalNode(fullPath, syncedLocalNodesMap, pathMap, ct);
                    nodeList.Add(node);
                }
                else
                {
                    throw new LocalDiscoveryException($"File/dir that was discovered was deleted");
                }
            }

            return new LocalNodesDiscoveryResult(nodeList, new List<string>());
        }


        /// <summary>
        /// The three catch clauses only choose the log level (warning for access and path-length
        /// errors, error for the rest) and rethrow with the original stack. A directory is added to
        /// pathMap after its own parent data is filled, and Dictionary.Add throws if a second
        /// directory resolves to the same cloud path.
        /// </summary>
        private LocalNode GenerateLocalNode(string path, LocalNodesMap syncedLocalNodesMap, Dictionary<string, LocalNode> pathMap, CancellationToken ct)
        {
            try
            {
                var localNode = this.CreateLocalNodeByFullPath(path, syncedLocalNodesMap, ct);
                this.FillLocalNodeParentData(localNode, pathMap);

                if (localNode.IsDirectory)
                {
                    pathMap.Add(localNode.CloudRelativePath, localNode);
                }
                return localNode;
            }
            catch (UnauthorizedAccessException exception)
            {
                this.logger.LogWarn($"Unauthorized access to file/directory {path}", exception);
                throw;
            }
            catch (System.IO.PathTooLongException exception)
            {
                this.logger.LogWarn($"Too long path to to file/directory {path}", exception);
                throw;
            }
            catch (Exception exception)
            {
                this.logger.LogError($"Error processing file/directory {path}", exception);
                throw;
            }
        }
        private LocalNode CreateLocalNodeByFullPath(string fullPath, LocalNodesMap syncedLocalNodesMap, CancellationToken ct)
        {
            var fsInfo = this.fileSystemFacade.GetFileSystemInfo(fullPath);
            if (!fsInfo.Exists)
            {
                throw new NodeSpoiledException($"Missing file/directory '{fullPath}'");
            }

            // Directory status comes from the attribute flag, which is also why only
            // non-directories are cast to IFileInfo further down.
            bool isDirectory = fsInfo.Attributes.HasFlag(System.IO.FileAttributes.Directory);
            string localRelativePath = this.syncUser.GetRelativePath(fullPath);

            FileInformation fileInformation;
            try
            {
                fileInformation = this.fileSystemFacade.GetFileInformationByFileInfo(fsInfo);
                ct.ThrowIfCancellationRequested();
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // the file/directory can become spoiled while we gather file information; in that case we ignore it in this round
                throw new NodeSpoiledException($"Failed getting file information for file/directory '{fullPath}'", exception);
            }

            string cloudRelativePath;
            // find the most recent CLOUD path for this local node
            if (syncedLocalNodesMap.IndexMap.TryGetValue(fileInformation.IndexNode, out var exisitingLocalNode))
            {
                if (exisitingLocalNode.LocalRelativePath == localRelativePath)
                {
                    cloudRelativePath = exisitingLocalNode.CloudRelativePath;
                }
                else
                {
                    cloudRelativePath = this.GenerateSyncedCloudRelativePath(localRelativePath, syncedLocalNodesMap);
                }
            }
            else
            {
                cloudRelativePath = this.GenerateSyncedCloudRelativePath(localRelativePath, syncedLocalNodesMap);
            }

            // Size is 0 for directories and for any info object that is not an IFileInfo.
            long fileSize = isDirectory ? default : (fsInfo is IFileInfo file ? file.Length : default);
            var localNode = new LocalNode(fileInformation.IndexNode, fileInformation.Volume, isDirectory)
            {
                Name = fsInfo.Name,
                LocalRelativePath = localRelativePath,
                CloudRelativePath = cloudRelativePath,
                Size = fileSize,
                Modified = fsInfo.LastWriteTimeUtc,
                Created = fsInfo.CreationTimeUtc,
            };

            if (isDirectory == false)
            {
                // if it's a new local file or the file changed
                if (exisitingLocalNode == null || exisitingLocalNode.Size != fileSize || exisitingLocalNode.Modified != fsInfo.LastWriteTimeUtc)
                {
                    try
                    {
                        string checksum = this.checksumCalculator.Compute(fullPath);

                        // Refresh reloads size and write time; for example a file read at 10 bytes
                        // that is 12 bytes after hashing is reported as spoiled instead of getting
                        // a checksum for content that no longer matches.
                        fsInfo.Refresh();
                        long refreshFileSize = ((IFileInfo)fsInfo).Length;

                        // due to possibly high durations of the checksum calculation we need it at the end of the checksum operation too
                        if (fsInfo.LastWriteTimeUtc != localNode.Modified || fileSize != refreshFileSize)
                        {
                            throw new NodeSpoiledException($"Content of file {fsInfo.FullName} was changed while calculating checksum!");
                        }
                        localNode.Checksum = checksum;
                    }
                    catch (System.IO.IOException exception) when (exception.IsFileLocked())
                    {
                        localNode.Checksum = null;
                    }
                    ct.ThrowIfCancellationRequested();
                }
                else
                {
                    // store the same data as before
                    localNode.Checksum = exisitingLocalNode.Checksum;
                }
            }

            return localNode;
        }

        /// <summary>
        /// Generates the path in the cloud, based on the local path.
        /// </summary>
        /// <param name="localRelativePath">The initial relative path of the file/directory, for which to generate the disk path</param>
        /// <param name="syncedLocalNodesMap">The list of local nodes last known to be synced (have corresponding cloud files).</param>
        private string GenerateSyncedCloudRelativePath(string localRelativePath, LocalNodesMap syncedLocalNodesMap)
        {
            // Walks up the local path, building a suffix, until an ancestor has a synced node,
            // then appends the suffix to that node's cloud path. For "a\b\c.txt" with "a" synced
            // as "A": the first pass gives suffix "c.txt" and no match for "a\b"; the second gives
            // "b\c.txt" and matches "a", so the result is "A\b\c.txt".
            string diskSuffix = string.Empty;
            string cloudRelativePath = null;

            do
            {
                // we reached the root
                if (string.IsNullOrEmpty(localRelativePath))
                {
                    // No synced ancestor was found, so the accumulated suffix, which by now is the
                    // whole local relative path, becomes the cloud path.
                    cloudRelativePath = diskSuffix;
                }
                else
                {
                    var localRelativePathDirName = System.IO.Path.GetDirectoryName(localRelativePath);
                    var localRelativePathFileName = System.IO.Path.GetFileName(localRelativePath);

                    // Combining with an empty suffix returns just the name, so no trailing
                    // separator appears on the first pass.
                    diskSuffix = System.IO.Path.Combine(localRelativePathFileName, diskSuffix);

                    if (syncedLocalNodesMap.LocalRelativePathMap.TryGetValue(localRelativePathDirName, out var localNode))
                    {
                        cloudRelativePath = System.IO.Path.Combine(localNode.CloudRelativePath, diskSuffix);
                    }
                    else
                    {
                        // Moves one level up; a single-segment path yields an empty directory
                        // name, which ends the walk at the root on the next pass.
                        localRelativePath = localRelativePathDirName;
                    }
                }

            } while (cloudRelativePath == null);

            return cloudRelativePath;
        }

        /// <summary>
        /// Sets the parent's index node and volume; an entry whose cloud path has no directory
        /// part, being at the top level, gets no parent data.
        /// </summary>
        private void FillLocalNodeParentData(LocalNode localNode, Dictionary<string, LocalNode> pathMap)
        {
            var cloudRelativePathDirectoryName = localNode.CloudRelativePath.GetDirectoryName();
            if (!string.IsNullOrEmpty(cloudRelativePathDirectoryName))
            {
                // when we discover the parent node, all child nodes know info about it
                pathMap.TryGetValue(cloudRelativePathDirectoryName, out var parentNode);
                if (parentNode != null)
                {
                    localNode.ParentIndexNode = parentNode.IndexNode;
                    localNode.ParentVolume = parentNode.Volume;
                }
                else
                {
                    // the node might have been processed in the previous discovery operations
                    // example - parent node synced and all discovered child nodes should know info about parent
                    var localRelativePathDirectoryName = System.IO.Path.GetDirectoryName(localNode.LocalRelativePath);
                    // The parent is found by local path here, since the node may sit under a
                    // synced parent whose cloud name differs from its local one.
                    var localFullPathDirectoryName = System.IO.Path.Combine(this.syncUser.RootPath, localRelativePathDirectoryName);

                    // For a node directly under the root, combining with an empty directory name
                    // gives RootPath itself, so the root is never read as a parent.
                    if (localFullPathDirectoryName != this.syncUser.RootPath)
                    {
                        try
                        {
                            var fsInfo = this.fileSystemFacade.GetFileSystemInfo(localFullPathDirectoryName);
                            var fileInformation = this.fileSystemFacade.GetFileInformationByFileInfo(fsInfo);

                            localNode.ParentIndexNode = fileInformation.IndexNode;
                            localNode.ParentVolume = fileInformation.Volume;
                        }
                        catch (Exception exception)
                        {
                            // Any failure to read the parent, including access errors, is reported
                            // as a spoiled node.
                            throw new NodeSpoiledException($"Parent directory '{localFullPathDirectoryName}' not found", exception);
                        }
                    }
                }
            }
        }
    }
}
