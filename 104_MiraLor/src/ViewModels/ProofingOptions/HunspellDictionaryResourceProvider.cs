/*
 * Fetches the Hunspell .aff and .dic files of a language into the local dictionaries directory.
 * The path delegate maps a language code to a relative path, and a null or empty path means the
 * language is not supported. The download runs hidden for up to 4000 ms, and a progress dialog
 * appears only if it is still running then.
 */
namespace MiraLor.ViewModels.ProofingOptions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using QuareFen.Word.Interop.Presentation;

    public class HunspellDictionaryResourceProvider : IProofingLanguageDictionaryResourceProvider
    {
        private static readonly int DownloadDialogDelayMs = 4000;

        private readonly string hunspellDictsUrl;
        private readonly Func<string, string> languagePathGetter;

        public HunspellDictionaryResourceProvider(string hunspellDictsUrl, Func<string, string> languagePathGetter)
        {
            this.hunspellDictsUrl = hunspellDictsUrl;
            this.languagePathGetter = languagePathGetter;
        }

        public async Task DownloadDictionaryFor(string langCode)
        {
            var relativePath = this.languagePathGetter(langCode);
            if (!string.IsNullOrEmpty(relativePath))
            {
                // Each URL is plain concatenation, so the base URL or the relative path must
                // supply the separator between them.
                var downloadLinks = new List<string>
                {
                    this.hunspellDictsUrl + relativePath + "/index.aff",
                    this.hunspellDictsUrl + relativePath + "/index.dic",
                };

                var destinationFolder = Path.Combine(PathConstants.HunspellDictionariesDirectory, relativePath);

                var downloaderVm = new DictionaryDownloaderViewModel(downloadLinks, destinationFolder);

                var downloadTask = downloaderVm.StartAsync();

                var firstToSucceed = await Task.WhenAny(downloadTask, Task.Delay(DownloadDialogDelayMs));
                if (firstToSucceed == downloadTask) // the download has finished before the delay task
                {
                    // Awaiting the finished task rethrows its failure; the downloader has already
                    // removed the folder by then.
                    await firstToSucceed; // throw in case of error
                    return;
                }

                // The dialog receives the same view model, so the running download continues under
                // it.
                var progressDialog = new ProgressDialog(downloaderVm);

                progressDialog.Show();

                await progressDialog.GetOperationTask();
            }
        }

        public bool IsLanguageSupported(string langCode)
        {
            return !string.IsNullOrEmpty(this.languagePathGetter(langCode));
        }
    }
}
