/*
 * Runs one synchronization pass between the local root folder and the user's cloud storage. It
 * loads the last synced state from the repository as a tree plus lookup maps. It then runs local
 * and cloud discovery, either full or limited to reported changes merged with pending nodes, and
 * builds new ordered snapshots with relative paths. Partial results are merged into copies of the
 * stored maps. Each side is compared with the stored state, the states are arbitrated, stored
 * records no command uses are deleted, and the command sequences go to the executor. A discovery
 * failure sets context.Error and returns before any command runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Synchronizer.Common;
using Synchronizer.Core.Comparison;
using Synchronizer.Core.Data;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.Enums;
using Synchronizer.Core.Extensions;
using Synchronizer.Core.ReservedNames;
using Synchronizer.Drive;
using Synchronizer.Storage.Contracts;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Data;
using QuareFen.Core.Contracts.Interfaces;

namespace Synchronizer.Core.Synchronization
{
    public class SyncEngine : ISyncEngine
    {
        private readonly ICloudSynchronizationComparer cloudSynchronizationComparer;
        private readonly IDriveDiscovery driveDiscovery;
        private readonly IFileSystemSynchronizationComparer fileSystemSynchronizationComparer;
        private readonly ILogger logger;
        private readonly ISyncedNodeRepository syncedNodeRepository;
        private readonly IUploadSessionRepository uploadSessionRepository;
        private readonly ICommandsExecutor synchronizerExecutor;
        private readonly ISyncUser syncUser;
        private readonly ILocalDiscovery localDiscovery;
        private readonly ITempDirectory tempDirectory;
        private readonly IPendingNodeRepository pendingNodeRepository;
        private readonly NodeTreeGenerator treeGenerator;
        private readonly SynchronizationCommandsGenerator commandsGenerator;
        private readonly ReservedFileSystemNames reservedFileSystemNames;

        /// <summary>
        /// Keeps the injected services and builds the tree generator, comparers, temp-directory
        /// helper and reserved-name checker itself. The temp directory is rooted at
        /// syncUser.RootPath, so the user's root path must be set before the engine is constructed.
        /// </summary>
        public SyncEngine(IDriveDiscovery driveDiscovery,
                          ILocalDiscovery localDiscovery,
                          IFileSystemFacade fileSystemFacade,
                          ISyncedNodeRepository syncedNodeRepository,
                          IUploadSessionRepository uploadSessionRepository,
                          ICommandsFactory commandsFactory,
                          ICommandsExecutor synchronizerExecutor,
                          IPendingNodeRepository pendingNodeRepository,
                          ISyncUser syncUser,
                          ILogger logger)
        {
            this.driveDiscovery = driveDiscovery;
            this.localDiscovery = localDiscovery;
            this.synchronizerExecutor = synchronizerExecutor;
            this.syncedNodeRepository = syncedNodeRepository;
            this.uploadSessionRepository = uploadSessionRepository;
            this.logger = logger;
            this.syncUser = syncUser;
            this.pendingNodeRepository = pendingNodeRepository;

            treeGenerator = new NodeTreeGenerator();
            fileSystemSynchronizationComparer = new FileSystemSynchronizationComparer();
            cloudSynchronizationComparer = new CloudSynchronizationComparer();
            tempDirectory = new TempDirectory(fileSystemFacade, syncUser.RootPath);
            reservedFileSystemNames = new ReservedFileSystemNames();

            // The command generator gets the same repositories, file-system facade, user and
            // logger as the engine, so its repository changes and the engine's act on the same
            // stores.
            commandsGenerator = new SynchronizationCommandsGenerator(commandsFactory,
                                                                     syncedNodeRepository,
                                                                     fileSystemFacade,
                                                                     pendingNodeRepository,
                                                                     syncUser,
                                                                     logger);
        }

        /// <summary>
        /// True only while Start is running; the finally block in Start sets it back to false
        /// whatever the outcome.
        /// </summary>
        public bool Running { get; private set; }

        /// <summary>
        /// Rejects a call made while a pass is running, cleans up, then runs the pass.
        /// NodeSpoiledException is logged and turned into context.Error. Other exceptions,
        /// including cancellation and the invalid-name exception from ThrowIfInvalidPathChars,
        /// reach the caller after Running is reset.
        /// </summary>
        public async Task Start(EngineContext context, CancellationToken ct)
        {
            if (Running)
            {
                throw new AnotherSyncRunningException("Sync already started!");
            }

            Running = true;

            try
            {
                // A failed temp-directory clean is logged inside SyncCleanup and does not stop the
                // pass; only an exception from deleting upload sessions would.
                SyncCleanup();
                await Synchronize(context, ct);
            }
            catch (NodeSpoiledException ex)
            {
                logger.LogInfo("Node spoiled detected while executing synchronization alogrithm", ex);
                context.Error = true;
            }
            finally
            {
                Running = false;
            }
        }

        /// <summary>
        ///     Create a nodes tree based on an enumerable of nodes. root.children = files and directories at the cloud root
        /// </summary>
        /// <param name="allEntries">The node's enumerable.</param>
        private static Tree<CloudNode> CreateTree(IEnumerable<CloudNode> allEntries)
        {
            // Two passes: every node is first indexed by Key, then attached to its parent, so a
            // child may come before its parent in allEntries. A duplicate Key makes Add throw, and
            // a ParentKey that is not among the entries makes the indexer throw
            // KeyNotFoundException.
            var nodesHashTable = new Dictionary<string, TreeNode<CloudNode>>();

            foreach (var cloudResponse in allEntries)
            {
                var child = new TreeNode<CloudNode>(cloudResponse);
                nodesHashTable.Add(cloudResponse.Key, child);
            }

            // Synthetic root with null data; entries whose ParentKey is null hang directly under
            // it as cloud root items.
            var root = new TreeNode<CloudNode>(null);

            foreach (var nodeInfo in nodesHashTable.Values)
            {
                var parentKey = nodeInfo.Data.ParentKey;
                if (parentKey is null)
                {
                    root.AddChild(nodeInfo);
                }
                else
                {
                    var parentNode = nodesHashTable[parentKey];
                    parentNode.AddChild(nodeInfo);
                }
            }

            return new Tree<CloudNode>(root);
        }

        private async Task Synchronize(EngineContext context, CancellationToken ct)
        {
            var sw = new System.Diagnostics.Stopwatch();

            logger.LogInfo($"Starting synchronization. Context: {context}");
            sw.Start();
            //Get stored nodes
            var storedTree = treeGenerator.GenerateTree<SyncedNode>(null, GetSyncedNodes);

            // Flattens the stored tree into lookup maps by index node, local path, cloud path and
            // cloud key; LocalMap is also what local discovery receives.
            var storedResult = ProcessStoredTree(storedTree);

            ct.ThrowIfCancellationRequested();

            Task<LocalNodesDiscoveryResult> localDiscoveryTask;

            // Full discovery scans the whole local tree; otherwise only the reported changes plus
            // persisted pending local nodes are examined.
            if (context.FullLocalDiscovery)
            {
                localDiscoveryTask = localDiscovery.GetAllNodes(storedResult.LocalMap, ct);
            }
            else
            {
                var localChanges = CombineDiscoveryAndPendingLocalChanges(context.LocalDiscoveryChanges);
                localDiscoveryTask = localDiscovery.GetNodesByChanges(localChanges, storedResult.LocalMap, ct);
            }

            // These sets are only filled for partial cloud discovery, inside
            // CreateCloudDiscoveryTask and later AddMissingCloudNodesToDeleted; on full discovery
            // they stay empty.
            var cloudNodesToDelete = new HashSet<string>();
            var cloudNodesToRefresh = new HashSet<string>();
            // Both discovery tasks are created before either is awaited, so local and cloud
            // discovery can progress at the same time.
            var cloudDiscoveryTask = CreateCloudDiscoveryTask(context, cloudNodesToRefresh, cloudNodesToDelete, ct);

            // GetDiscoveryResult awaits the local task first, so a local IOException ends the pass
            // without observing the cloud task's result.
            var discoveryResult = await GetDiscoveryResult(localDiscoveryTask, cloudDiscoveryTask);

            // Any failed discovery ends the pass with context.Error set; no commands are generated
            // or executed.
            if (discoveryResult.Status != DiscoveryStatus.Success)
            {
                context.Error = true;
                return;
            }

            // Checked on the raw cloud result before any merging; the exception thrown here is not
            // caught by Start.
            ThrowIfInvalidPathChars(discoveryResult.CloudDiscoveryResult, ct);

            OrderedNodesWithPathMap<LocalNode> newLocalNodes;

            if (context.FullLocalDiscovery)
            {
                // A full local result is used as is; if two nodes share a CloudRelativePath,
                // ToDictionary throws ArgumentException, which is not turned into context.Error
                // here.
                newLocalNodes = new OrderedNodesWithPathMap<LocalNode>(discoveryResult.LocalDiscoveryResult.Nodes,
                                                                       discoveryResult.LocalDiscoveryResult.Nodes.ToDictionary(x => x.CloudRelativePath));
            }
            else
            {
                try
                {
                    // Partial results are merged into a copy of the stored local nodes; a path
                    // conflict raises LocalDiscoveryException, which becomes context.Error.
                    newLocalNodes = GenerateNewLocalNodes(discoveryResult.LocalDiscoveryResult, storedResult);
                }
                catch (LocalDiscoveryException)
                {
                    context.Error = true;
                    return;
                }
            }

            ct.ThrowIfCancellationRequested();

            OrderedNodesWithPathMap<CloudNode> newCloudNodes;

            if (context.FullCloudDiscovery)
            {
                newCloudNodes = ProcessFullDiscoveryResult(discoveryResult.CloudDiscoveryResult, storedResult, ct);
            }
            else
            {
                // Nodes whose path contains a reserved name are dropped before
                // AddMissingCloudNodesToDeleted. Their keys therefore stay in cloudNodesToRefresh
                // and are moved to cloudNodesToDelete, so they also leave the merged cloud
                // snapshot.
                List<CloudNode> cloudNodesPartialSnapshot = discoveryResult.CloudDiscoveryResult.Where(cloudNode => !reservedFileSystemNames.ContainsReservedName(cloudNode.CloudRelativePath)).ToList();
                AddMissingCloudNodesToDeleted(cloudNodesPartialSnapshot, cloudNodesToRefresh, cloudNodesToDelete);
                newCloudNodes = GenerateNewCloudNodes(cloudNodesPartialSnapshot, cloudNodesToDelete, storedResult);
            }

            ct.ThrowIfCancellationRequested();

            // Discovery is finished at this point; the stopwatch covers both discovery and the
            // comparison and command-generation steps.
            var commandsSequence = ExecuteSynchronizationAlgorithm(newLocalNodes, newCloudNodes, storedResult.LocalMap,
                                                                   storedResult.CloudMap, storedTree, ct);
            sw.Stop();

            logger.LogInfo($"SyncEngine discovery and algorithm took: {sw.ElapsedMilliseconds} milliseconds");
            // Counts commands across all sequences; for example, sequences of 3 and 5 commands log
            // 8.
            logger.LogInfo($"Starting execution of {commandsSequence.Sum(x => x.Commands.Count)} commands");

            await synchronizerExecutor.Start(commandsSequence, context, ct);
        }

        /// <summary>
        /// Gathers distinct names containing any character from Path.GetInvalidPathChars, stopping
        /// at the first bad character per name, then throws once listing them all. An empty input
        /// or a clean set of names returns without throwing.
        /// </summary>
        private void ThrowIfInvalidPathChars(IEnumerable<CloudNode> cloudNodes, CancellationToken cancellationToken)
        {
            char[] invalidPathChars = Path.GetInvalidPathChars();

            HashSet<string> invalidNamesSensitiveToCloudCharsLimitations = new HashSet<string>();

            foreach (var cloudNode in cloudNodes)
            {
                foreach (var invalidPathChar in invalidPathChars)
                {
                    if (cloudNode.Name.Contains(invalidPathChar))
                    {
                        invalidNamesSensitiveToCloudCharsLimitations.Add(cloudNode.Name);
                        break;
                    }
                }
            }

            if (invalidNamesSensitiveToCloudCharsLimitations.Any())
            {
                throw new InvalidServerFileOrDirectoryNameException(invalidNamesSensitiveToCloudCharsLimitations, "The server contains file or directory names with invalid path chars!");
            }
        }

        /// <summary>
        /// Child provider for the stored tree: a null parent means the root, so a null key asks the
        /// repository for root-level rows. Paths are built from the parent's already computed
        /// paths, so the parent passed in must be one this method returned earlier. For example,
        /// parent cloud path "Docs" and child name "a.txt" give Path.Combine("Docs", "a.txt").
        /// </summary>
        private IEnumerable<SyncedNode> GetSyncedNodes(SyncedNode parent)
        {
            var key = parent?.Cloud.Key;
            var children = syncedNodeRepository.GetNodesByParentKey(key);

            foreach (var child in children)
            {
                child.Cloud.CloudRelativePath = Path.Combine(parent?.Cloud.CloudRelativePath ?? string.Empty, child.Cloud.Name);
                // The local node's cloud path copies the cloud path rather than being built from
                // the local name, so it follows the cloud name's casing.
                child.Local.CloudRelativePath = child.Cloud.CloudRelativePath;
                child.Local.LocalRelativePath = Path.Combine(parent?.Local.LocalRelativePath ?? string.Empty, child.Local.Name);
                // Root-level children get null parent index node and volume because parent is
                // null.
                child.Local.ParentIndexNode = parent?.Local.IndexNode;
                child.Local.ParentVolume = parent?.Local.Volume;
            }

            return children;
        }

        /// <summary>
        /// Full discovery fetches every node for the user. Partial discovery first splits changes
        /// into the two sets and fetches only the refresh keys; delete keys are never requested.
        /// </summary>
        private Task<IReadOnlyList<CloudNode>> CreateCloudDiscoveryTask(EngineContext context,
                                                                        HashSet<string> cloudNodesToRefresh,
                                                                        HashSet<string> cloudNodesToDelete,
                                                                        CancellationToken ct)
        {
            Task<IReadOnlyList<CloudNode>> cloudDiscoveryTask;

            if (context.FullCloudDiscovery)
            {
                cloudDiscoveryTask = driveDiscovery.GetAllNodes(syncUser.User, ct);
            }
            else
            {
                SplitNodeKeysCombinedWithPendingToRefreshOrDelete(context.CloudDiscoveryChanges, cloudNodesToDelete, cloudNodesToRefresh);
                cloudDiscoveryTask = driveDiscovery.GetNodesByKeys(syncUser.User, cloudNodesToRefresh, ct);
            }

            return cloudDiscoveryTask;
        }

        private OrderedNodesWithPathMap<CloudNode> ProcessFullDiscoveryResult(IReadOnlyCollection<CloudNode> discoveredNodes,
                                                                              ProcessStoredTreeResult storedTreeResult,
                                                                              CancellationToken ct)
        {
            // Builds the parent-child structure from Key and ParentKey, so every ParentKey must
            // belong to a discovered node.
            var tree = CreateTree(discoveredNodes);

            ct.ThrowIfCancellationRequested();

            List<CloudNode> orderedCloudNodesSnapshot = new List<CloudNode>();

            // Reserved-name children are detached from each visited node, and only nodes with data
            // are collected, which skips the synthetic root. The list keeps the traversal order
            // that SetRelativePaths relies on.
            tree.Traverse((treeNode) =>
            {
                var reservedChildren = treeNode.Children.Where(child => reservedFileSystemNames.IsReserved(child.Data?.Name)).ToList();

                if (reservedChildren.Any())
                {
                    treeNode.RemoveChildren(reservedChildren);
                }

                if (treeNode.Data != null)
                {
                    orderedCloudNodesSnapshot.Add(treeNode.Data);
                }
            });

            // Paths come only from cloud names here, since the cloud relative path handler ignores
            // the stored result.
            SetRelativePaths(orderedCloudNodesSnapshot, x => x.Key, x => x.ParentKey, SetRelativePathOfCloudNode, storedTreeResult);

            // Unlike the partial path, a duplicate CloudRelativePath here throws ArgumentException
            // without being converted to LocalDiscoveryException.
            Dictionary<string, CloudNode> cloudNodesPathMap = orderedCloudNodesSnapshot.ToDictionary(x => x.CloudRelativePath);
            return new OrderedNodesWithPathMap<CloudNode>(orderedCloudNodesSnapshot, cloudNodesPathMap);
        }

        /// <summary>
        /// Local failures are recognised only as IOException and cloud failures only when
        /// IsServerSafeException accepts them. Any other exception propagates out of the pass.
        /// </summary>
        private async Task<DiscoveryResult> GetDiscoveryResult(Task<LocalNodesDiscoveryResult> localDiscoveryTask, Task<IReadOnlyList<CloudNode>> cloudDiscoveryTask)
        {
            LocalNodesDiscoveryResult fileSystemNodesSnapshot;

            try
            {
                fileSystemNodesSnapshot = await localDiscoveryTask;
            }
            catch (IOException ex)
            {
                logger.LogWarn("IOException while generating fileSystemNodes snapshot", ex);
                return new DiscoveryResult(DiscoveryStatus.LocalDiscoveryError);
            }

            IReadOnlyList<CloudNode> cloudNodesSnapshot;

            try
            {
                cloudNodesSnapshot = await cloudDiscoveryTask;
            }
            catch (Exception ex) when (ex.IsServerSafeException())
            {
                logger.LogWarn("Safe server exception while generating cloudNodes snapshot", ex);
                return new DiscoveryResult(DiscoveryStatus.CloudDiscoveryError);
            }

            return new DiscoveryResult(fileSystemNodesSnapshot, cloudNodesSnapshot);
        }

        /// <summary>
        /// Any key that was requested but not returned is treated as deleted. For example, refresh
        /// {A, B, C} with A and C returned leaves refresh as {B} and adds B to the delete set. The
        /// refresh set is changed in place.
        /// </summary>
        private void AddMissingCloudNodesToDeleted(IReadOnlyList<CloudNode> discoveredNodes, HashSet<string> cloudNodesToRefresh, HashSet<string> cloudNodesToDelete)
        {
            foreach (var cloudNode in discoveredNodes)
            {
                cloudNodesToRefresh.Remove(cloudNode.Key);
            }

            foreach (var cloudNodeKeyNotFound in cloudNodesToRefresh)
            {
                cloudNodesToDelete.Add(cloudNodeKeyNotFound);
            }
        }

        /// <summary>
        /// Returns a new list: the reported changes followed by one change per pending local node,
        /// built from the root path and its stored index node. Pending nodes with a null or empty
        /// relative path are skipped, and duplicates of reported changes are not removed.
        /// </summary>
        private IEnumerable<LocalChangeDiscovery> CombineDiscoveryAndPendingLocalChanges(IEnumerable<LocalChangeDiscovery> localChangeDiscoveries)
        {
            var pendingNodes = new List<LocalChangeDiscovery>(localChangeDiscoveries);

            var localNodes = pendingNodeRepository.GetAllPendingLocalNodes();

            logger.LogInfo($"There are {localNodes.Count} pending Local nodes");
            foreach (var pendingLocalNode in localNodes)
            {
                if (string.IsNullOrEmpty(pendingLocalNode.LocalRelativePath))
                {
                    continue;
                }

                var localFullPath = Path.Combine(syncUser.RootPath, pendingLocalNode.LocalRelativePath);
                pendingNodes.Add(new LocalChangeDiscovery(localFullPath, pendingLocalNode.LocalIndexNode));
            }

            return pendingNodes;
        }

        /// <summary>
        /// Pending cloud keys always go to the refresh set. A key that is also in the delete set is
        /// therefore fetched; if the server returns it, ApplyChanges removes and then re-adds it,
        /// so the fetched node wins.
        /// </summary>
        private void SplitNodeKeysCombinedWithPendingToRefreshOrDelete(IEnumerable<CloudChangeDiscovery> cloudChanges, HashSet<string> cloudNodesToDelete, HashSet<string> cloudNodesToRefresh)
        {
            foreach (var change in cloudChanges)
            {
                if (change.IsDelete)
                {
                    cloudNodesToDelete.Add(change.Key);
                }
                else
                {
                    cloudNodesToRefresh.Add(change.Key);
                }
            }

            var pendingNodes = pendingNodeRepository.GetAllPendingCloudNodeKeys();

            logger.LogInfo($"There are {pendingNodes.Count} pending Cloud nodes");
            foreach (var node in pendingNodes)
            {
                cloudNodesToRefresh.Add(node);
            }
        }

        /// <summary>
        /// Starts from copies of the stored cloud nodes by key, then removes deleted keys and
        /// upserts fetched nodes.
        /// </summary>
        private OrderedNodesWithPathMap<CloudNode> GenerateNewCloudNodes(IEnumerable<CloudNode> cloudNodesPartialSnapshot, IReadOnlyCollection<string> cloudNodesToDelete, ProcessStoredTreeResult storedResult)
        {
            var cloudNodesKeyMap = CopyNodes(storedResult.CloudMap.KeyMap);
            return ProvideNewOrderedNodesWithPathMap(cloudNodesPartialSnapshot, cloudNodesToDelete, cloudNodesKeyMap, x => x?.Key, x => x?.ParentKey, SetRelativePathOfCloudNode, storedResult);
        }

        /// <summary>
        /// Each value in the new map is whatever Copy() returns, and those objects are the ones
        /// later changed by ApplyChanges and the path setters. The stored maps used for comparison
        /// keep their own entries.
        /// </summary>
        private Dictionary<TKey, TNode> CopyNodes<TKey, TNode>(Dictionary<TKey, TNode> keyMap) where TNode : ICopy<TNode>
        {
            var keyMapCopy = new Dictionary<TKey, TNode>();

            foreach (var kvp in keyMap)
            {
                var nodeCopy = kvp.Value.Copy();
                keyMapCopy.Add(kvp.Key, nodeCopy);
            }

            return keyMapCopy;
        }

        /// <summary>
        /// Deletions are the paths discovery reported as not found plus stored paths taken over by
        /// a node with an unknown index node.
        /// </summary>
        private OrderedNodesWithPathMap<LocalNode> GenerateNewLocalNodes(LocalNodesDiscoveryResult discoveryResult, ProcessStoredTreeResult storedResult)
        {
            var localRelativePathsToDelete = new HashSet<string>(discoveryResult.NotFoundAtLocalRelativePath);

            foreach (var localNode in discoveryResult.Nodes)
            {
                if (!storedResult.LocalMap.IndexMap.ContainsKey(localNode.IndexNode) &&
                     storedResult.LocalMap.LocalRelativePathMap.ContainsKey(localNode.LocalRelativePath))
                {
                    //We have a node that doesn't exists in the DB,
                    //but its LocalRelativePath belongs to a stored node.
                    //As its indexNode was not found in the DB
                    //we consider that a new file replaced the stored one at the same path,
                    //so the stored node at that path is removed

                    localRelativePathsToDelete.Add(localNode.LocalRelativePath);
                }
            }

            // Example: stored "a.txt" has index node 10, and discovery finds "a.txt" with index
            // node 25, which is not in the stored index map. The path "a.txt" maps to 10, so 10 is
            // removed and 25 is added.
            var indexesToDelete = GetIndexesToDelete(storedResult.LocalMap.LocalRelativePathMap, localRelativePathsToDelete);
            var localNodesIndexMap = CopyNodes(storedResult.LocalMap.IndexMap);

            // Null nodes map to key 0, and a null ParentIndexNode maps to 0. The root lookup in
            // GenerateOrderedNodes therefore asks for parent key 0, which returns the root-level
            // local nodes.
            return ProvideNewOrderedNodesWithPathMap(discoveryResult.Nodes, indexesToDelete, localNodesIndexMap, x => x?.IndexNode ?? 0, x => x?.ParentIndexNode ?? 0, SetRelativePathsOfLocalNode, storedResult);
        }

        /// <summary>
        /// Shared merge for both sides: apply deletions and upserts, order the nodes as a tree, set
        /// relative paths, and index them by cloud path. A duplicate cloud path raises
        /// LocalDiscoveryException for cloud nodes as well as local ones.
        /// </summary>
        private OrderedNodesWithPathMap<TNode> ProvideNewOrderedNodesWithPathMap<TNode, TKey>(IEnumerable<TNode> nodesPartialSnapshot,
                                                                                              IReadOnlyCollection<TKey> keysToDelete,
                                                                                              Dictionary<TKey, TNode> baseNodesKeyMap,
                                                                                              Func<TNode, TKey> keyFunc,
                                                                                              Func<TNode, TKey> parentKeyFunc,
                                                                                              Action<TNode, TNode, ProcessStoredTreeResult> setRelativePathAction,
                                                                                              ProcessStoredTreeResult storedResult) where TNode : BaseNode
        {
            // Mutates baseNodesKeyMap in place, so the caller must pass a copy and not a stored
            // map.
            this.ApplyChanges(baseNodesKeyMap, nodesPartialSnapshot, keysToDelete, keyFunc);

            // Children are only looked up by the keys of nodes already in the tree. A merged node
            // whose parent key is not present is never reached and drops out of the snapshot.
            var orderedTNodesSnapshot = this.GenerateOrderedNodes(baseNodesKeyMap.Values, keyFunc, parentKeyFunc);

            SetRelativePaths(orderedTNodesSnapshot, keyFunc, parentKeyFunc, setRelativePathAction, storedResult);

            Dictionary<string, TNode> nodesPathMap = null;

            try
            {
                nodesPathMap = orderedTNodesSnapshot.ToDictionary(x => x.CloudRelativePath);
            }
            catch (ArgumentException ex)
            {
                logger.LogError($"Conflict CloudRelativePaths while processing partial Discovery", ex);
                throw new LocalDiscoveryException("Conflict CloudRelativePaths while processing partial Discovery");
            }

            return new OrderedNodesWithPathMap<TNode>(orderedTNodesSnapshot, nodesPathMap);
        }

        /// <summary>
        /// Single pass that needs each directory to appear before its children. The parent is read
        /// with the dictionary indexer, so a parent not yet seen, or one that is not a directory,
        /// throws KeyNotFoundException. A directory is registered only after its own paths are set,
        /// so children combine with finished paths.
        /// </summary>
        private void SetRelativePaths<TNode, TKey>(IReadOnlyList<TNode> orderedNodes, Func<TNode, TKey> keyFunc, Func<TNode, TKey> parentKeyFunc, Action<TNode, TNode, ProcessStoredTreeResult> setRelativePathAction, ProcessStoredTreeResult storedResult) where TNode : BaseNode
        {
            var processedDirectoryNodes = new Dictionary<TKey, TNode>();
            foreach (var node in orderedNodes)
            {
                // Stays null for nodes at root level, and the path setters then use the bare name.
                TNode? parentNode = null;
                if (!node.IsAtRootLevel())
                {
                    var parentKey = parentKeyFunc.Invoke(node);
                    parentNode = processedDirectoryNodes[parentKey];
                }

                setRelativePathAction.Invoke(node, parentNode, storedResult);

                if (node.IsDirectory)
                {
                    processedDirectoryNodes.Add(keyFunc.Invoke(node), node);
                }
            }
        }

        /// <summary>
        /// Example: the stored record has local name "report.pdf" and cloud name "Report.pdf". If
        /// discovery still sees "report.pdf", the cloud path uses "Report.pdf". If the file was
        /// renamed to "REPORT.pdf", the case-sensitive == fails and the new name is used.
        /// </summary>
        private void SetRelativePathsOfLocalNode(LocalNode node, LocalNode? parentNode, ProcessStoredTreeResult storedResult)
        {
            node.LocalRelativePath = parentNode == null ? node.Name : Path.Combine(parentNode.LocalRelativePath!, node.Name); // (path + name) or (name) if root path

            var nodeNameToUse = node.Name;
            // The stored record is found by index node only, so a renamed file keeps its match and
            // only the name comparison decides the substitution.
            if (storedResult.IndexMap.TryGetValue(node.IndexNode, out var syncedNode) && syncedNode.Local.Name == node.Name)
            {
                //In case the node Name was not changed, then substitute the local name with the other,
                //to respect the cloud requirement where casing matters when comparing, but File System doesn't support this
                nodeNameToUse = syncedNode.Cloud.Name;
            }

            node.CloudRelativePath = parentNode == null ? nodeNameToUse : Path.Combine(parentNode.CloudRelativePath, nodeNameToUse); // (path + name) or (name) if root path
        }

        private void SetRelativePathOfCloudNode(CloudNode node, CloudNode? parentNode, ProcessStoredTreeResult storedResult)
        {
            node.CloudRelativePath = parentNode == null ? node.Name : Path.Combine(parentNode.CloudRelativePath, node.Name); // (path + name) or (name) if root path
        }

        /// <summary>
        /// Turns paths into stored index nodes through the stored path map. A path with no stored
        /// node is logged and skipped, and repeated index nodes collapse in the HashSet.
        /// </summary>
        private IReadOnlyCollection<ulong> GetIndexesToDelete(Dictionary<string, LocalNode> relativeLocalPathMap, HashSet<string> localRelativePathsToDelete)
        {
            var indexesToDelete = new HashSet<ulong>();

            foreach (var localRelativePath in localRelativePathsToDelete)
            {
                if (relativeLocalPathMap.TryGetValue(localRelativePath, out var localNode))
                {
                    indexesToDelete.Add(localNode.IndexNode);
                }
                else
                {
                    logger.LogWarn($"Local relative path {localRelativePath} was discovered for delete, but Node wasn't found at it.");
                }
            }

            return indexesToDelete;
        }

        /// <summary>
        /// Uses a <see cref="Tree{TNode}"/> to create a list of <typeparamref name="TNode"/>
        /// having <see cref="TreeNode{TNode}.Parent"/> and <see cref="TreeNode{TNode}.Children"/> initialized.<br/>
        /// The <see cref="TreeNode{TNode}.Data"/> of the nodes is the value taken from newNodes collection<br/>
        /// The resulting list is ordered by tree Depth-First-Traversal
        /// </summary>
        /// <remarks>
        /// Steps used are:
        /// <list>
        /// <item>a. Group by parentkey</item>
        /// <item>b. Create the new tree</item>
        /// <item>c. Traverse the tree and add each node data in order of a Depth-First approach</item>
        /// </list>
        /// </remarks>
        /// <returns>List of TNodes ordered by tree Depth-First-Traversal</returns>
        private List<TNode> GenerateOrderedNodes<TKey, TNode>(IEnumerable<TNode> nodes, Func<TNode, TKey> keyFunc, Func<TNode, TKey> parentKeyFunc) where TNode : BaseNode
        {
            // Nodes are grouped by parent key, and the tree starts from default(TNode), which is
            // null. keyFunc must therefore accept null: for cloud nodes x?.Key gives a null key,
            // and ToLookup returns the nodes whose ParentKey is null.
            var parentsLookup = nodes.ToLookup(parentKeyFunc, elementSelector => elementSelector);
            var tree = treeGenerator.GenerateTree<TNode>(default(TNode), node => {
                var key = keyFunc.Invoke(node);
                return parentsLookup[key];
            });

            var newNodes = new List<TNode>();

            tree.Traverse((treeNode) =>
            {
                // Skips the synthetic root, whose data is default(TNode).
                if (treeNode.Data != null)
                {
                    newNodes.Add(treeNode.Data);
                }
            });

            return newNodes;
        }

        /// <summary>
        /// Deletions run before upserts, so a key in both sets ends with the new node. Removing a
        /// key that is absent does nothing, and a new node overwrites any entry with the same key.
        /// </summary>
        private void ApplyChanges<T, TNode>(Dictionary<T, TNode> nodesToApplyChangesTo, IEnumerable<TNode> newNodes, IEnumerable<T> nodesToDelete, Func<TNode, T> keyFunc)
        {
            foreach (var nodeToDelete in nodesToDelete)
            {
                nodesToApplyChangesTo.Remove(nodeToDelete);
            }

            foreach (var node in newNodes)
            {
                var key = keyFunc.Invoke(node);
                nodesToApplyChangesTo[key] = node;
            }
        }

        /// <summary>
        ///     This method process a <paramref name="storedTree" /> and generates a
        ///     <see cref="ProcessStoredTreeResult" />
        /// </summary>
        /// <param name="storedTree">
        ///     The <see cref="Tree{SyncedNode}">tree of nodes</see> stored in the database.
        /// </param>
        /// <returns>
        ///     <see cref="ProcessStoredTreeResult" />
        /// </returns>
        private ProcessStoredTreeResult ProcessStoredTree(Tree<SyncedNode> storedTree)
        {
            // Builds six maps in one traversal; Dictionary.Add throws if two stored nodes share an
            // index node, local path, cloud path or cloud key. The paths used here were set by
            // GetSyncedNodes while the tree was built. IndexMap keeps the whole SyncedNode so
            // SetRelativePathsOfLocalNode can read both stored names.
            var result = new ProcessStoredTreeResult();
            storedTree.Traverse(treeNode =>
            {
                if (treeNode.Data != null)
                {
                    result.LocalMap.IndexMap.Add(treeNode.Data.Local.IndexNode, treeNode.Data.Local);
                    result.LocalMap.LocalRelativePathMap.Add(treeNode.Data.Local.LocalRelativePath, treeNode.Data.Local);
                    result.LocalMap.CloudPathMap.Add(treeNode.Data.Local.CloudRelativePath, treeNode.Data.Local);

                    result.CloudMap.KeyMap.Add(treeNode.Data.Cloud.Key, treeNode.Data.Cloud);
                    result.CloudMap.PathMap.Add(treeNode.Data.Cloud.CloudRelativePath, treeNode.Data.Cloud);

                    result.IndexMap.Add(treeNode.Data.Local.IndexNode, treeNode.Data);
                }
            });

            return result;
        }

        private IReadOnlyList<CommandsSequence> ExecuteSynchronizationAlgorithm(OrderedNodesWithPathMap<LocalNode> newLocalNodes,
                                                                                OrderedNodesWithPathMap<CloudNode> newCloudNodes,
                                                                                LocalNodesMap storedLocalNodesMap,
                                                                                CloudNodesMap storedCloudNodesMap,
                                                                                Tree<SyncedNode> storedTree,
                                                                                CancellationToken ct)
        {
            //Compare new and old stuff and determine the states of each node
            var localNodesState =
                fileSystemSynchronizationComparer.Compare(newLocalNodes.OrderedNodes, storedLocalNodesMap.CloudPathMap, storedLocalNodesMap.IndexMap, ct);
            // Both sides are matched to the stored state by cloud-relative path and by their own
            // identity: index node for local nodes, key for cloud nodes.
            var cloudNodesState = cloudSynchronizationComparer.Compare(newCloudNodes.OrderedNodes, storedCloudNodesMap.PathMap, storedCloudNodesMap.KeyMap,  ct);

            var localSyncSet = new SynchronizationSet<LocalNode>(newLocalNodes, localNodesState);
            var cloudSyncSet = new SynchronizationSet<CloudNode>(newCloudNodes, cloudNodesState);

            // Arbitrate returns nothing, so its decisions reach the command generator only through
            // the two sets it receives.
            SynchronizationStatesArbiter arbiter = new SynchronizationStatesArbiter();
            arbiter.Arbitrate(localSyncSet, cloudSyncSet, ct);

            //Generate the commands
            var commandsMap = commandsGenerator.GenerateOrderedCommandsSequences(localSyncSet, cloudSyncSet, storedCloudNodesMap.PathMap,
                                                                                 out var usedBaseNodes, ct);

            // Stored records whose local and cloud parts were both left out of usedBaseNodes are
            // removed from the repository, by cloud key and recursively. This happens before any
            // command is executed.
            storedTree.Traverse(treeNode =>
            {
                if (treeNode.Data != null && !usedBaseNodes.Contains(treeNode.Data.Local) && !usedBaseNodes.Contains(treeNode.Data.Cloud))
                {
                    syncedNodeRepository.DeleteNodeRecursive(treeNode.Data.Cloud.Key);
                }
            });

            return commandsMap;
        }

        /// <summary>
        /// Temp-directory errors are logged and ignored. Upload sessions are deleted against a
        /// cutoff 30 minutes before the current UTC time; at 12:00 UTC the cutoff is 11:30. An
        /// exception from that call leaves Start.
        /// </summary>
        private void SyncCleanup()
        {
            try
            {
                tempDirectory.CleanTempDirectory();
            }
            catch (Exception ex)
            {
                logger.LogError("Temp directory cannot be cleaned", ex);
            }

            uploadSessionRepository.DeleteSessions(DateTime.UtcNow.AddMinutes(-30));
        }
    }
}
