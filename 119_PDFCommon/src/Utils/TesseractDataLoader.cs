/*
 * Checks for and downloads Tesseract .traineddata OCR language files into a product-specific
 * folder under the user's local application data. HasLanguage compares a local file's length with
 * the server's Content-Length and deletes the file on a mismatch. DownloadLanguages fetches files
 * one after another and reports overall progress from 0 to 1. Both build their paths through
 * GetOcrDir and GetPath.
 */
using QuareFen.Configuration;
using MiraLor.Utils.Products;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PDFCommon.Utils
{
    public class TesseractDataLoader
    {
        /// <summary>
        /// Both are relative to LocalApplicationData; GetOcrDir picks the first for the PDF editor
        /// product and the second otherwise.
        /// </summary>
        const string pdfExtraLanguagesRelativePath = @"Quarefen\PDFExtra\tessdata";
        const string pdfModulelanguagesRelativePath = @"Quarefen\OfficeSuite\tessdata";

        const string downloadUri = @"https://resources.example/public/ocr_resources/tessdata-4.1.0/";
        const string tesseractExt = ".traineddata";

        /// <summary>
        /// Copy buffer size in bytes, which is 64 KiB.
        /// </summary>
        const int DefaultBufferLength = 65536;

        public bool HasLanguage(string languageCode)
        {
            var ocrDir = GetOcrDir();
            if (!Directory.Exists(ocrDir))
            { return false; }

            var path = GetPath(languageCode);

            var hasLang = File.Exists(path);

            if (hasLang)
            {
                long? sizeExpectec;
                try
                {
                    // This issues a network request on every check; any failure, such as being
                    // offline, makes the existing file count as present.
                    sizeExpectec = GetSize(languageCode);
                }
                catch
                {
                    return true;
                }

                var info = new FileInfo(path);

                // A missing Content-Length keeps the file, while a differing length, such as one
                // left by an interrupted download, deletes it so that it is downloaded again.
                if (sizeExpectec.HasValue && info.Length != sizeExpectec)
                {
                    File.Delete(path);
                    hasLang = false;
                }
            }

            return hasLang;
        }

        public async Task DownloadLanguages(IEnumerable<string> languageCodes, IProgress<float> progress, CancellationToken ct)
        {
            var ocrDir = GetOcrDir();
            if (!Directory.Exists(ocrDir))
            {
                Directory.CreateDirectory(ocrDir);
            }

            using HttpClient _httpClient = new HttpClient();
            // Applies to each request made with this client.
            _httpClient.Timeout = TimeSpan.FromSeconds(30);

            // With zero codes the loop never runs, so the progress division by filesCount is never
            // reached.
            var filesCount = languageCodes.Count();
            var filesDone = 0;

            foreach (var languageCode in languageCodes)
            {
                var dataLanguageUrl = downloadUri + languageCode + tesseractExt;

                var path = GetPath(languageCode);
                // FileMode.Create truncates any existing file; if the request fails, the exception
                // propagates and the file is left incomplete, which a later HasLanguage with
                // server access detects by its length.
                using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    await DownloadAsync(_httpClient, dataLanguageUrl, fileStream, progress, filesDone, filesCount, ct);
                }
                filesDone++;
            }
        }

        private long? GetSize(string languageCode)
        {
            using HttpClient _httpClient = new HttpClient();

            var dataLanguageUrl = downloadUri + languageCode + tesseractExt;

            // Blocks on the request and reads only the headers; a null ContentLength is passed
            // through to the caller unchanged.
            using (var response = _httpClient.GetAsync(dataLanguageUrl, HttpCompletionOption.ResponseHeadersRead).Result)
            {
                var length = response.Content.Headers.ContentLength;
                return length;
            }
        }

        private async Task DownloadAsync(HttpClient client, string requestUri, Stream destination, IProgress<float> progress, int filesDone, int filesCount, CancellationToken cancellationToken = default)
        {
            using (var response = await client.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                var contentLength = response.Content.Headers.ContentLength;

                using (var download = await response.Content.ReadAsStreamAsync())
                {
                    // no progress... no contentLength... very sad
                    if (progress is null || !contentLength.HasValue)
                    {
                        // Without a progress sink or a known length, the file is copied with no
                        // progress report at all.
                        await download.CopyToAsync(destination);
                        return;
                    }

                    // Such progress and ContentLength much reporting Wow!
                    var progressWrapper = new Progress<long>(totalBytes =>
                    {
                        // Counts the finished files plus this file's fraction, divided by the
                        // number of files: with 1 of 4 done and half the current file read, (1 +
                        // 0.5) / 4 = 0.375.
                        float progressPercentage = (filesDone + totalBytes / (float)contentLength.Value) / filesCount;
                        progress.Report(progressPercentage);
                    });

                    await CopyToAsync(
                        source: download,
                        destination: destination,
                        bufferSize: DefaultBufferLength,
                        progress: progressWrapper,
                        cancellationToken: cancellationToken);

                    // Reports the file as complete, for example (1 + 1) / 4 = 0.5 after the second
                    // of four files.
                    progress.Report((filesDone + 1.0f) / filesCount);
                }
            }
        }

        /// <summary>
        /// For the PDF editor this gives LocalApplicationData\Quarefen\PDFExtra\tessdata.
        /// </summary>
        static string GetOcrDir()
        {
            string relativePath = ProductIdentifier.IsPdfEditor ?
                pdfExtraLanguagesRelativePath : pdfModulelanguagesRelativePath;

            var ocrDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), relativePath);
            return ocrDir;
        }

        private string GetPath(string languageCode)
        {
            var ocrDir = GetOcrDir();
            // For code "eng" this gives the OCR folder plus eng.traineddata; the code is used
            // exactly as given.
            return Path.Combine(ocrDir, languageCode + tesseractExt);
        }

        private static async Task CopyToAsync(Stream source, Stream destination, int bufferSize, IProgress<long> progress = null, CancellationToken cancellationToken = default)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (!source.CanRead)
            {
                throw new ArgumentException("Has to be readable", nameof(source));
            }

            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            if (!destination.CanWrite)
            {
                throw new ArgumentException("Has to be writable", nameof(destination));
            }

            if (bufferSize < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(bufferSize));
            }

            // A bufferSize of zero yields an empty buffer, so the first ReadAsync returns 0 and
            // nothing is copied.
            var buffer = new byte[bufferSize];
            long totalBytesRead = 0;
            int bytesRead;
            while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
            {
                await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
                totalBytesRead += bytesRead;
                // Reports the running total of bytes written so far, not the size of this chunk.
                progress?.Report(totalBytesRead);
            }
        }
    }
}
