/*
 * Reads a user's cloud drive contents from the files sync feed and turns them into CloudNode
 * lists, dropping each entry whose path contains a reserved file system name. The full listing
 * pages through the feed with a cursor and appends each filtered page to one list. The lookup by
 * key instead sends the keys in batches to the multi-details call. For listed items, the
 * reserved-name check rebuilds each path by walking the parent chain, while detail results supply
 * their relative path directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using OfficeSuite.BrivoVia.Extensions;
using Synchronizer.Common;
using Synchronizer.Common.ReservedNames;
using Synchronizer.Drive.Extensions;


namespace Synchronizer.Drive;

public class DriveFacade : IDriveFacade
{
    private const string                 RootKey   = "";
    /// <summary>
    /// Serves both as the page size when listing and as the batch size for key lookups.
    /// </summary>
    private const int                    ChunkSize = 100;
    private readonly IFilesSync          filesSyncFeed;
    private readonly IFileResultConverter fileResultConverter;
    private readonly IReservedFileSystemNames reservedNames;
    private readonly ILogger             logger;

    public DriveFacade
        (IFilesSync filesSyncFeed, IFileResultConverter fileResultConverter, IReservedFileSystemNames reservedNames, ILogger logger)
    {
        this.filesSyncFeed = filesSyncFeed;
        this.fileResultConverter = fileResultConverter;
        this.reservedNames = reservedNames;
        this.logger = logger;
    }

    /// <summary>
    /// Each response's cursor feeds the next request, starting from a null cursor, until the feed
    /// reports the last page. The token is checked only after a page arrives, so a request already
    /// in flight finishes before cancellation throws.
    /// </summary>
    public async Task<IReadOnlyList<CloudNode>> GetAllDirectoriesAndFilesRecursiveAsync
        (MSUser user, bool calcHashes, CancellationToken cancellationToken = default)
    {
        var             options  = new ListOptions { Cursor = null, Size = ChunkSize };
        List<CloudNode> allFiles = null;

        FileSyncResult<Pager<FileResult>> result;

        do
        {
            if (calcHashes)
            {
                result = await filesSyncFeed.ListAllCalcHashes(user.Account, user.Token, options, cancellationToken);
            }
            else
            {
                result = await filesSyncFeed.ListAll(user.Account, user.Token, options, cancellationToken);
            }

            cancellationToken.ThrowIfCancellationRequested();

            List<CloudNode> pageFiles = ToNodeList(result.Result, reservedNames);
            // The last-page flag lets a listing of one page keep that page's list instead of
            // copying it.
            AddPageToList(ref allFiles, pageFiles, result.Result.IsLastPageReached());

            options.Cursor = result.Result.Cursor;
        } while (!result.Result.IsLastPageReached());

        return allFiles;
    }

    /// <summary>
    /// For example, 250 keys make three calls of 100, 100 and 50, and an empty key sequence makes
    /// no call and returns an empty list.
    /// </summary>
    public async Task<IReadOnlyList<CloudNode>> GetDirectoriesAndFilesByKeysAsync
        (MSUser user, IEnumerable<string> keys, CancellationToken ct)
    {
        List<CloudNode> result = new();
        List<string>    keyList = new(keys);

        foreach (List<string> subKeys in SplitList(keyList))
        {
            List<FileId> fileIds = new(subKeys.Select(x => new FileId { Account = user.Account, Key = x }));

            var archiveDetails = await filesSyncFeed.MultiFileDetails(user.Account, user.Token, fileIds.ToArray(), ct);

            foreach (FileDetails fileResult in archiveDetails.Result)
            {
                string path = fileResult.GetRelativePath();

                // Reserved paths are skipped here as in the full listing, but using the relative
                // path the details already carry.
                if (!reservedNames.ContainsReservedName(path))
                {
                    var node = fileResult.ToCloudNode();
                    node.CloudRelativePath = path;
                    result.Add(node);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Slices are copied out by GetRange only as the caller advances, and an empty list yields
    /// nothing.
    /// </summary>
    private static IEnumerable<List<T>> SplitList<T>(List<T> list)
    {
        for (int i = 0; i < list.Count; i += ChunkSize)
        {
            yield return list.GetRange(i, Math.Min(ChunkSize, list.Count - i));
        }
    }

    /// <summary>
    /// The list starts out null and is created on the first page; ref hands the new list back to
    /// the caller's variable.
    /// </summary>
    private static void AddPageToList<T>(ref List<T> list, List<T> page, bool isLastPageReached)
    {
        if (list == null)
        {
            if (isLastPageReached)
            {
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
    /// A null pager gives a null list rather than an empty one.
    /// </summary>
    private List<CloudNode> ToNodeList(Pager<FileResult> directoriesFileResult, IReservedFileSystemNames reservedNames)
    {
        if (directoriesFileResult == null)
        {
            return null;
        }

        return directoriesFileResult
            .Items
            .Where(item => !ContainsReservedName(item))
            .Select(x => fileResultConverter.ToNode(x))
            .ToList();
    }

    private bool ContainsReservedName(FileResult fileResult)
    {
        var  fileId = ToFileId(fileResult);
        var  path   = GetPath(fileId);
        bool result = reservedNames.ContainsReservedName(path);
        return result;
    }

    private FileId ToFileId(FileResult fileResult)
    {
        var fileId = new FileId
        {
            Account = fileResult.Account,
            Key     = fileResult.Key,
            Name    = fileResult.Name,
            Parent  = fileResult.Parent
        };
        return fileId;
    }

    /// <summary>
    /// Names are gathered from the item upward until a parent is missing or has no name, then
    /// reversed into root-first order. For report.txt under Docs under an unnamed parent, names
    /// becomes [report.txt, Docs] and the result is Docs joined to report.txt with the platform
    /// separator.
    /// </summary>
    private string GetPath(FileId node)
    {
        List<string> names   = new();
        FileId       current = node;

        do
        {
            names.Add(current.Name);
            current = current.Parent;
        } while (current is not null && current.Name is not null);

        names.Reverse();
        var  path = Path.Combine(names.ToArray());
        return path;
    }
}
