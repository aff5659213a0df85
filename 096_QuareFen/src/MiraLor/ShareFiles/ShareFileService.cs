/*
 * Shares files with other apps, either as they are or zipped. Drive files are first downloaded
 * into a SelectedFiles folder under the system temp path; the local file is then copied to a
 * temporary attachment name, zipped if asked, and handed to a data share service taken from the
 * factory at each share. The copy is retried when the source changes size or write time while it
 * is read.
 */
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Windows;
using MiraLor.Exceptions;
using MiraLor.Utils;
using MiraLor.Utils.EmailAttachment;
using Polly;
using System.IO;
using FileId = OfficeSuite.BrivoVia.Data.FileId;

namespace MiraLor.ShareFiles
{
    public class ShareFileService : IShareFileService
    {
        private const string SelectedFilesDir = "SelectedFiles";
        private const int CopyBufferSize = 4096;

        private readonly Func<IDataShareService> dataShareServiceFactory;
        private readonly ICloudFileDownloader cloudFileDownloader;

        public ShareFileService(
            Func<IDataShareService> dataShareServiceFactory,
            ICloudFileDownloader cloudFileDownloader)
        {
            this.dataShareServiceFactory = dataShareServiceFactory;
            this.cloudFileDownloader = cloudFileDownloader;
        }

        public async Task ZipAndEmailDriveFile(User? user, FileId fileId, string fileName)
        {
            var tempFilePath = GetOrCreateTempPath();
            var filePath = await cloudFileDownloader.DownloadAndGetPath(tempFilePath, user, fileId, fileName);

            await ShareZipedDocumentViaEmail(filePath);
        }

        public async Task ShareDriveFile(User? user, FileId fileId, string fileName)
        {
            var tempFilePath = GetOrCreateTempPath();
            var filePath = await cloudFileDownloader.DownloadAndGetPath(tempFilePath, user, fileId, fileName);

            await ShareDocumentViaEmail(filePath);
        }

        /// <summary>
        /// Downloads with a null user, unlike the drive-file methods that pass the caller's user.
        /// </summary>
        public async Task ZipAndEmailSharedLink(FileId fileId, string fileName)
        {
            var tempFilePath = GetOrCreateTempPath();
            var filePath = await cloudFileDownloader.DownloadAndGetPath(tempFilePath, null, fileId, fileName);

            await ShareZipedDocumentViaEmail(filePath);
        }

        /// <summary>
        /// The shared display name is the source file name, while the file actually shared is the
        /// temporary copy.
        /// </summary>
        public async Task ShareDocumentViaEmail(string filePath)
        {
            var tempFilePath = AttachmentFileName.GetTempDocumentFileName(Path.GetFileName(filePath));

            // copy file to a temporary file that must be sent to another app.
            await CopyFileAsyncWithRetry(filePath, tempFilePath, CancellationToken.None);

            await this.dataShareServiceFactory().ShareFileAsync(tempFilePath, Path.GetFileName(filePath));
        }

        public async Task ShareZipedDocumentViaEmail(string filePath)
        {
            var tempFilePath = AttachmentFileName.GetTempDocumentFileName(Path.GetFileName(filePath));

            await CopyFileAsyncWithRetry(filePath, tempFilePath, CancellationToken.None);

            // The zip is built from the temporary copy, and the zip's own file name is what the
            // share shows.
            var zipper = new FileZipper();
            var zipedFilePath = await zipper.Zip(tempFilePath);

            await this.dataShareServiceFactory().ShareFileAsync(zipedFilePath, Path.GetFileName(zipedFilePath));
        }

        /// <summary>
        /// Polly runs the copy once and retries up to three times, 300 ms apart, so at most four
        /// attempts; only FileChangedDuringCopyException is retried, and after the last retry it
        /// reaches the caller.
        /// </summary>
        private async Task CopyFileAsyncWithRetry(string sourceFile, string destinationFile, CancellationToken token)
        {
            await Policy
                .Handle<FileChangedDuringCopyException>()
                .WaitAndRetryAsync(3, _ => TimeSpan.FromMilliseconds(300))
                .ExecuteAsync(async () =>
                    {
                        var before = new FileInfo(sourceFile);
                        // Refresh captures length and write time now, before the copy, because
                        // FileInfo otherwise loads them on first access, which here would come
                        // after the copy.
                        before.Refresh();
                        await CopyFileAsync(sourceFile, destinationFile, token);

                        var after = new FileInfo(sourceFile);

                        // Any change in length or last write time means the source was written
                        // during the copy, so this attempt is thrown away.
                        if (before.Length != after.Length || before.LastWriteTimeUtc != after.LastWriteTimeUtc)
                        {
                            throw new FileChangedDuringCopyException();
                        }
                    }
                );
        }
        
        private async Task CopyFileAsync(string sourceFile, string destinationFile, CancellationToken token)
        {
            // FileShare.ReadWrite lets the source be read while another process holds it open for
            // writing; the change check in CopyFileAsyncWithRetry catches writes made meanwhile.
            using var sourceStream = new FileStream(
                sourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            // FileMode.Create overwrites whatever an earlier attempt left behind.
            using var destinationStream = new FileStream(
                destinationFile, FileMode.Create, FileAccess.Write, FileShare.None);

            await sourceStream.CopyToAsync(destinationStream, CopyBufferSize, token);
        }

        private string GetOrCreateTempPath()
        {
            var selectedFilesPath = Path.Combine(Path.GetTempPath(), SelectedFilesDir);

            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(selectedFilesPath);

            return selectedFilesPath;
        }
    }
}
