using System;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.BrivoVia;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Cloud
{
    /// <summary>
    /// Uploads a local file as a new cloud file under parentId: create a stream, post the bytes,
    /// then commit.
    /// </summary>
    public class CloudFileNewUploader : CloudFileUploader
    {
        string _parentId;
        string _mimeType;
        string _fileName;
        string _fileToUpload;

        public CloudFileNewUploader(string parentId, string fileName, string mimeType, string fileToUpload)
        {
            // All four arguments must be non-null. Empty strings are accepted.
            if (parentId == null)
            {
                throw new ArgumentNullException(nameof(parentId));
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

            _parentId = parentId;
            _mimeType = mimeType;
            _fileName = fileName;
            _fileToUpload = fileToUpload;
        }

        public override string FileName => _fileName;

        public override async Task<FileResult> UploadAsync(CancellationToken token)
        {
            try
            {   
                // The upload URL and the revision to commit both come from this stream result, so
                // it must precede the upload.
                var streamResult = await BrivoVia.BrivoVia.Instance.CreateStreamForNewFile(_parentId, this.FileName, _mimeType, token);
                var fileUploader = new FileUploader();
                fileUploader.UploadProgressChanged += this.FileUploaderUploadProgressChanged;
                var result = await fileUploader.UploadFileAsync(_fileToUpload, streamResult.Url, token);
                // The returned FileResult is the commit's response.
                return await BrivoVia.BrivoVia.Instance.StreamCommit(streamResult.Id.Account, streamResult.Id.Key, streamResult.RevisionId, token);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // When the token is cancelled, any failure surfaces as OperationCanceledException.
                // Otherwise the original exception is rethrown.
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
