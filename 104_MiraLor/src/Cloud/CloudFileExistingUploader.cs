using System;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.BrivoVia;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Cloud
{
    /// <summary>
    /// Uploads a local file as a new revision of an existing cloud file: create a stream, post the
    /// bytes, then commit.
    /// </summary>
    public class CloudFileExistingUploader : CloudFileUploader
    {
        string _fileKey;
        string _mimeType;
        string _fileToUpload;
        string _fileName;
        string _account;

        public CloudFileExistingUploader(string account,  string fileKey, string fileName, string mimeType, string fileToUpload)
        {
            // All five arguments must be non-null. Empty strings are accepted.
            if (account == null)
            {
                throw new ArgumentNullException(nameof(account));
            }

            if (fileKey == null)
            {
                throw new ArgumentNullException(nameof(fileKey));
            }

            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            if (mimeType == null)
            {
                throw new ArgumentNullException(nameof(mimeType));
            }

            if (fileToUpload == null)
            {
                throw new ArgumentNullException(nameof(fileToUpload));
            }

            _account = account;
            _fileKey = fileKey;
            _mimeType = mimeType;
            _fileToUpload = fileToUpload;
            _fileName = fileName;
        }

        public override string FileName => _fileName;

        public override async Task<FileResult> UploadAsync(CancellationToken token)
        {
            try
            {   
                // Must run first because the upload URL and the revision to commit both come from
                // this stream result.
                var streamResult = await BrivoVia.BrivoVia.Instance.CreateStreamForExistingFile(_account,_fileKey, this.FileName, _mimeType, token);
                var fileUploader = new FileUploader();
                // Forwards per-chunk progress to this uploader's listeners.
                fileUploader.UploadProgressChanged += this.FileUploaderUploadProgressChanged;
                var result = await fileUploader.UploadFileAsync(_fileToUpload, streamResult.Url, token);
                // Commits using the account and key returned with the stream, not the constructor
                // values.
                return await BrivoVia.BrivoVia.Instance.StreamCommit(streamResult.Id.Account, streamResult.Id.Key, streamResult.RevisionId, token);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // When the token is cancelled, any failure surfaces as OperationCanceledException.
                // Otherwise the original exception is rethrown with its stack.
                token.ThrowIfCancellationRequested();
                throw;
            }
        }

        private void FileUploaderUploadProgressChanged(object sender, EventArguments.ProgressChangedEventArgs e)
        {
            this.OnUploadProgressChanged(e);
        }
    }
}
