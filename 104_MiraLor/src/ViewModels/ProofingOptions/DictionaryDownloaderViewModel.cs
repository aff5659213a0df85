/*
 * Downloads a list of URLs in parallel into one folder as an indeterminate operation. StartAsync
 * creates the folder, starts one download per URL and, if any fails, deletes the folder and
 * rethrows; a second call just awaits the first task.
 */
namespace MiraLor.ViewModels.ProofingOptions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using QuareFen.Localization.Resources;
    using MiraLor.Cloud;

    public class DictionaryDownloaderViewModel : OperationViewModel
    {
        private readonly List<string> dictionariesUrls;
        private readonly string destinationFolder;
        private readonly CancellationToken cancellationToken;
        private Task myTask;

        public DictionaryDownloaderViewModel(List<string> urls, string destinationFolder)
        {
            this.IsIndeterminate = true;
            this.dictionariesUrls = urls;
            this.destinationFolder = destinationFolder;

            // One token from the base class is passed to every download.
            this.cancellationToken = this.CreateNewCancellationToken().Token;
            this.Title = SharedStrings.DownloadProofingDictionaryDialogTitle;
        }

        public override async Task StartAsync()
        {
            // A repeat call rethrows an earlier failure but does not delete the folder again.
            if (this.myTask != null)
            {
                await this.myTask;
                return;
            }

            try
            {
                Directory.CreateDirectory(this.destinationFolder);
                this.myTask = Task.WhenAll(this.dictionariesUrls.Select(this.Download).ToArray());
                await this.myTask;
            }
            catch
            {
                // Deletes the folder recursively, including files that did download and anything
                // already in it.
                Directory.Delete(this.destinationFolder, true);
                throw;
            }
        }

        private async Task Download(string fileUrl)
        {
            var fileDownloader = new FileDownloader();
            // The file name is the text after the last '/': ".../index.aff" gives "index.aff", and
            // a URL without '/' gives -1 + 1 = 0, the whole URL.
            var fileName = fileUrl.Substring(fileUrl.LastIndexOf("/") + 1);
            await fileDownloader.DownloadFileAsync(fileUrl, Path.Combine(this.destinationFolder, fileName), this.cancellationToken);
        }
    }
}
