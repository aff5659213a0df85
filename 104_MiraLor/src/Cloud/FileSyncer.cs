/*
 * Uploads a local file to cloud storage, either as a new file under a parent folder or as a new
 * revision of an existing file. Both Sync overloads validate arguments and build a request, then
 * hand it to one shared routine. That routine copies the file to a temporary path and asks the
 * files service for an upload target. It sends the copy there, then commits the stream to get the
 * result.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Utils;
using MiraLor.FileSystemIO;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.FileTransfer;
using DataType = OfficeSuite.BrivoVia.Data.DataType;
using FileId = OfficeSuite.BrivoVia.Data.FileId;

namespace MiraLor.Cloud;

public class FileSyncer : IFileSyncer
{
    private readonly IFileSystem fileSystem;

    private readonly IFiles brivoVia;

    /// <summary>
    /// Passed unchanged into every request built by both Sync overloads.
    /// </summary>
    private readonly DeduplicateStrategy strategy;

    /// <summary>
    /// Sent with each upload as the file-category entry of the recent metadata.
    /// </summary>
    private readonly string recentCategory;

    private readonly IHttpFileTransfer fileTransfer;

    public FileSyncer(IFiles files, DeduplicateStrategy strategy, string recentCategory, IFileSystem fileSystem, IHttpFileTransfer fileTransfer)    
	{
		this.brivoVia = files;
		this.strategy = strategy;
		this.recentCategory = recentCategory;
		this.fileSystem = fileSystem;
		this.fileTransfer = fileTransfer;
	}

    /// <summary>
    /// Creates a new file named fileName under the folder parentId; the MIME type is chosen from
    /// fileName's extension, not from path.
    /// </summary>
    public async Task<FileResult> Sync(string account, string token, string parentId, string path, string fileName, FileSession session, CancellationToken cancellationToken)
    {
        ThrowIfNull(account, nameof(account));
        ThrowIfNull(token, nameof(token));
        ThrowIfNull(parentId, nameof(parentId));
        ThrowIfNull(path, nameof(path));
        ThrowIfNull(fileName, nameof(fileName));
        ThrowIfNull(session, nameof(session));

        var request = new FileStreamRequest()
        {
            Type = DataType.Office,
            RevsGen = true,
            RecentMetadata = new System.Collections.Generic.Dictionary<string, string>
            {
                { "file-category", recentCategory }
            },
            ContentType = MediaTypeUtils.GetMimeTypeFromExtension(fileName),
            Parent = new OfficeSuite.BrivoVia.Data.FileId
            {
                Account = account,
                Key = parentId
            },
            Name = fileName,
            Strategy = strategy
        };

        return await UploadFileAsync(account, token, path, request, session, cancellationToken);
    }
	/// <summary>
	/// Uploads path as a new revision of the existing fileId; here the MIME type comes from the
	/// extension of path.
	/// </summary>
	public async Task<FileResult> Sync(string account, string token, OfficeSuite.BrivoVia.Data.FileId fileId, string path, FileSession session, CancellationToken cancellationToken)
	{
		ThrowIfNull(account, nameof(account));
		ThrowIfNull(fileId, nameof(fileId));
		ThrowIfNull(path, nameof(path));
        ThrowIfNull(session, nameof(session));

        var request = new FileStreamRequest()
        {
            Type = DataType.Office,
            RevsGen = true,
            RecentMetadata = new System.Collections.Generic.Dictionary<string, string>
            {
                { "file-category", recentCategory }
            },
            ContentType = MediaTypeUtils.GetMimeTypeFromExtension(path),
            Id = fileId,
            Strategy = strategy
        };

        return await UploadFileAsync(account, token, path, request, session, cancellationToken);
    }

    private static void ThrowIfNull(object argument, string argumentName)
    {
        if (argument == null)
		{
			throw new ArgumentNullException(argumentName);
		}
    }

    private async Task<FileResult> UploadFileAsync(string account, string token, string path, FileStreamRequest request, FileSession session, CancellationToken cancellationToken)
    {
        CancellationTokenSource networkNotAvailableCts = new CancellationTokenSource();

        var networkAvailabilityChanged = new System.Net.NetworkInformation.NetworkAvailabilityChangedEventHandler((sender, networkAvailability) =>
        {
            if (!networkAvailability.IsAvailable)
            {
                // Swaps in a fresh source before cancelling the old one, so the variable never
                // holds a disposed source.
                var cts = Interlocked.Exchange(ref networkNotAvailableCts, new CancellationTokenSource());
                cts.Cancel();
                cts.Dispose();
            }
        });

        System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += networkAvailabilityChanged;

        string fileToUpload = null;
        // Taken from the first source before the try; only a cancellation of that source reaches
        // the linked token, so the first network drop during the call is what aborts it.
        var networkNotAvailableCt = networkNotAvailableCts.Token;
        try
        {
            // Links caller cancellation and network loss so either one stops each of the three
            // remote steps.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, networkNotAvailableCt);
			fileToUpload = this.fileSystem.GetTempFileName();
            // The upload reads this temporary copy rather than the caller's path; overwrite is set
            // so an existing file at the temp name is replaced.
            File.Copy(path, fileToUpload, true);
            // Create, upload and commit must run in this order: the create step returns the URL,
            // chunk setting, method, id and revision that the later two steps need.
            FileStreamCreateResult streamCreateResult = await brivoVia.CreateStreamVersion(account, token, request, session.ToString(), cts.Token);
            await fileTransfer.UploadFileAsync(streamCreateResult.Url, fileToUpload, streamCreateResult.Chunk, streamCreateResult.Method, cts.Token);
            return await brivoVia.CommitFileStream(account, token, streamCreateResult.Id.Account, streamCreateResult.Id.Key, streamCreateResult.RevisionId, cts.Token);
        }
        catch (OperationCanceledException)
        {
            // Network loss becomes a WebException with ConnectFailure; cancellation by the caller
            // is rethrown unchanged.
            if (networkNotAvailableCt.IsCancellationRequested)
            {
                throw new System.Net.WebException("Network not available!", System.Net.WebExceptionStatus.ConnectFailure);
            }
            throw;
        }
        finally
        {
            // Runs on success, failure and cancellation so neither the temp copy nor the event
            // subscription outlives the call.
            fileSystem.DeleteFileSafely(fileToUpload);
            System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged -= networkAvailabilityChanged;
        }
    }
}
