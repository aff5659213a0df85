/*
 * Turns the cloud file listing into CloudNode lists in two ways. The first pages through the whole
 * account using a cursor and converts each item with the injected converter. The second looks up
 * given keys in batches of at most ChunkSize and converts each result with the ToCloudNode
 * extension, adding its relative path. Both pass the user's account and current token on every
 * request. Cancellation is honoured between requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using OfficeSuite.BrivoVia.Extensions;
using Synchronizer.Common;
using Synchronizer.Drive.Extensions;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace Synchronizer.Drive
{
    public class DriveDiscovery : IDriveDiscovery
    {
        private const string RootKey = "";

        // Maximum collection size supported by AnyOffice BrivoVia API
        private const int ChunkSize = 100;
        
        private readonly IFilesSync filesSyncFeed;
        private readonly IFileResultConverter fileResultConverter;

        private readonly ILogger logger;

        public DriveDiscovery(
            IFilesSync filesSyncFeed,
            IFileResultConverter fileResultConverter,
            ILogger logger)
        {
            this.filesSyncFeed = filesSyncFeed;
            this.fileResultConverter = fileResultConverter;
            this.logger = logger;
        }

        /// <summary>
        /// Starts with no cursor, passes back each page's Cursor and stops when a page reports that
        /// the last page was reached. Nodes keep page order. For example, 230 files take three
        /// calls of 100, 100 and 30.
        /// </summary>
        public async Task<IReadOnlyList<CloudNode>> GetAllNodes(
            MSUser user,
            CancellationToken cancellationToken = default)
        {
            var options = new ListOptions
            {
                Cursor = null,
                Size = ChunkSize
            };

            List<CloudNode> allFiles = null;

            FileSyncResult<Pager<FileResult>> fileList;
            do
            {
                fileList = await filesSyncFeed
                    .ListAllCalcHashes(user.Account, user.Token, options, cancellationToken);

                // Thrown here even when the feed call itself returned, so a cancelled listing
                // stops before the page is converted or another page is requested.
                cancellationToken.ThrowIfCancellationRequested(); 
                
                var directory = this.ToNodeList(fileList.Result);

                AddPageToList(ref allFiles, directory, fileList.Result.IsLastPageReached());

                options.Cursor = fileList.Result.Cursor;
            }
            while (!fileList.Result.IsLastPageReached());

            return allFiles;
        }

        /// <summary>
        /// The keys are copied into a list once, so the enumerable is read a single time. An empty
        /// key set makes no request and returns an empty list. Results are appended batch by batch
        /// in the order the service returns them.
        /// </summary>
        public async Task<IReadOnlyList<CloudNode>> GetNodesByKeys(
            MSUser user, IEnumerable<string> keys, CancellationToken ct)
        {
            var result = new List<CloudNode>();

            var keyList = new List<string>(keys);

            foreach (var items in SplitList(keyList))
            {
                var fileIds = new List<FileId>(items.Select(x => new FileId
                {
                    Account = user.Account,
                    Key = x
                }));

                var res = await filesSyncFeed.MultiFileDetails(user.Account, user.Token, fileIds.ToArray(), ct);

                foreach (var fileResult in res.Result)
                {
                    var relPath = fileResult.GetRelativePath();
                    var node = fileResult.ToCloudNode();
                    node.CloudRelativePath = relPath;
                    result.Add(node);
                }
            }

            return result;
        }

        /// <summary>
        /// Yields copies of consecutive ranges, and the last range may be shorter. For 250 keys the
        /// ranges start at 0, 100 and 200 and hold 100, 100 and 50 items.
        /// </summary>
        private static IEnumerable<List<T>> SplitList<T>(List<T> list)
        {
            for (var i = 0; i < list.Count; i += ChunkSize)
            {
                yield return list.GetRange(i, Math.Min(ChunkSize, list.Count - i));
            }
        }

        /// <summary>
        /// The list stays null until the first page arrives. If that first page is also the last,
        /// the page itself becomes the result with no copy. Otherwise a new list is made, and later
        /// pages are appended to it rather than to the first page's list.
        /// </summary>
        private static void AddPageToList<T>(ref List<T> list, List<T> page, bool isLastPageReached)
        {
            if (list == null)
            {
                if (isLastPageReached)
                {
                    // No need to create a new list and copy page's items
                    list = page;
                }
                else
                {
                    list = new List<T>();
                    list.AddRange(page);
                }
            }
            else
            {
                list.AddRange(page);
            }
        }

        /// <summary>
        /// Converts every item of the page in order through the converter. A null pager gives null
        /// rather than an empty list.
        /// </summary>
        private List<CloudNode> ToNodeList(Pager<FileResult> directoriesFileResult)
        {
            return directoriesFileResult?.Items.Select(x => this.fileResultConverter.ToNode(x)).ToList();
        }

        private CloudNode ToNode(FileResult x)
        {
            return this.fileResultConverter.ToNode(x);
        }
    }
}
