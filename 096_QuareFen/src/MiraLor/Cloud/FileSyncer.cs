/*
 * Uploads a local file to cloud storage as a new version in three steps: create a stream version,
 * send a temporary copy to the URL it returns, then commit that revision. Both Sync overloads
 * check their arguments and build the same kind of request. They differ only in whether it targets
 * a new file under a parent folder or an existing file id. UploadFileAsync reports a drop in
 * network availability as a WebException and lets the caller's own cancellation pass through.
 */
using MiraLor.FileSystemIO;
using QuareFen.Utils;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.FileTransfer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Cloud
{
    public class FileSyncer : IFileSyncer
    {
        private readonly IFileSystem fileSystem;
        private readonly IFiles brivoVia;
        private readonly DeduplicateStrategy strategy;
        private readonly string recentCategory;
        private readonly IHttpFileTransfer fileTransfer;

        public FileSyncer(IFiles files, DeduplicateStrategy strategy, string recentCategory,
            IFileSystem fileSystem, IHttpFileTransfer fileTransfer)
        {
            brivoVia = files;
            this.strategy = strategy;
            this.recentCategory = recentCategory;
            this.fileSystem = fileSystem;
            this.fileTransfer = fileTransfer;
        }

        /// <summary>
        /// Creates a new file named fileName under folder parentId in account; the MIME type comes
        /// from fileName's extension.
        /// </summary>
        public async Task<FileResult> Sync(string account, string token, string parentId, string path,
            string fileName, FileSession session, CancellationToken cancellationToken)
        {
            ThrowIfNull(account, nameof(account));
            ThrowIfNull(token, nameof(token));
            ThrowIfNull(parentId, nameof(parentId));
            ThrowIfNull(path, nameof(path));
            ThrowIfNull(fileName, nameof(fileName));
            ThrowIfNull(session, nameof(session));

            var request = new FileStreamRequest
            {
                Type = DataType.Data,
                RevsGen = true,
                RecentMetadata = new Dictionary<string, string> { { "file-category", recentCategory } },
                ContentType = MediaTypeUtils.GetMimeTypeFromExtension(fileName),
                Parent = new FileId { Account = account, Key = parentId },
                Name = fileName,
                Strategy = strategy
            };

            return await UploadFileAsync(account, token, path, request, session, cancellationToken);
        }

        /// <summary>
        /// Targets the existing file fileId, so no parent or name is set; the MIME type comes from
        /// the local path's extension.
        /// </summary>
        public async Task<FileResult> Sync(string account, string token, FileId fileId, string path,
            FileSession session, CancellationToken cancellationToken)
        {
            ThrowIfNull(account, nameof(account));
            ThrowIfNull(fileId, nameof(fileId));
            ThrowIfNull(path, nameof(path));
            ThrowIfNull(session, nameof(session));

            var request = new FileStreamRequest
            {
                Type = DataType.Data,
                RevsGen = true,
                RecentMetadata = new Dictionary<string, string> { { "file-category", recentCategory } },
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

        private async Task<FileResult> UploadFileAsync(string account, string token, string path,
            FileStreamRequest request, FileSession session, CancellationToken cancellationToken)
        {
            // The handler swaps in a fresh source with Interlocked.Exchange before cancelling the
            // old one, so each source is cancelled at most once even when events arrive on
            // different threads.
            CancellationTokenSource networkNotAvailableCts = new CancellationTokenSource();
            void NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs networkAvailability)
            {
                if (!networkAvailability.IsAvailable)
                {
                    var source = Interlocked.Exchange(ref networkNotAvailableCts, new CancellationTokenSource()); ;
                    source.Cancel();
                    source.Dispose();
                }
            }
            // This is a static event, so the handler is removed in finally; otherwise it would
            // outlive the upload and keep firing.
            NetworkChange.NetworkAvailabilityChanged += NetworkAvailabilityChanged;

            string fileToUpload = null;
            // Taken once, before any swap, so it belongs to the source cancelled on the first
            // network loss; the catch block reads it to tell a network drop from caller
            // cancellation.
            var networkNotAvailableCt = networkNotAvailableCts.Token;
            try
            {
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, networkNotAvailableCt))
                {
                    fileToUpload = fileSystem.GetTempFileName();
                    // The upload reads this copy, not path; overwrite lets it replace a file
                    // already at the temp name.
                    File.Copy(path, fileToUpload, true);

                    // This result supplies the URL, chunk setting and method for the upload, and
                    // the id and revision the commit needs, so the three calls must run in this
                    // order.
                    var streamCreateResult = await brivoVia.CreateStreamVersion(account, token, request, session.ToString(), cts.Token);
                    await fileTransfer.UploadFileAsync(streamCreateResult.Url, fileToUpload, streamCreateResult.Chunk, streamCreateResult.Method, cts.Token);

                    return await brivoVia.CommitFileStream(account, token, streamCreateResult.Id.Account, streamCreateResult.Id.Key, streamCreateResult.RevisionId, cts.Token);
                }
            }
            catch (OperationCanceledException)
            {
                // When both tokens are cancelled, the network case wins and the caller gets a
                // ConnectFailure WebException.
                if (networkNotAvailableCt.IsCancellationRequested)
                {
                    throw new WebException("Network not available!", WebExceptionStatus.ConnectFailure);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // fileToUpload is still null if GetTempFileName failed, so null can reach
                // DeleteFileSafely.
                fileSystem.DeleteFileSafely(fileToUpload);
                NetworkChange.NetworkAvailabilityChanged -= NetworkAvailabilityChanged;
            }
        }
    }
}
