/*
 * Translates whole documents through a remote translation service and lists the languages it
 * supports. TranslateFileAsync runs a fixed sequence. It creates a task, polls until the service
 * waits for the source, uploads the file and reports the upload. It then polls until the
 * translation finishes or fails and downloads the result to the destination path. Every service
 * call goes through a private helper that uses the account-and-token overload when both strings
 * are non-empty, and the anonymous overload otherwise. The only state kept between calls is the
 * cached list of document target languages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Threading.Tasks;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data.Translation;
using OfficeSuite.BrivoVia.FileTransfer;
using Constants = OfficeSuite.Translation.Constants;

namespace OfficeSuite.Translation
{
    /// <summary>
    /// Holds the service client and the file-transfer client given at construction; neither is
    /// checked for null.
    /// </summary>
    public class BrivoViaTranslator : ITranslator
    {
        private readonly ITranslation translation;
        private readonly IHttpFileTransfer httpFileTransfer;
        /// <summary>
        /// Filled by the first successful GetSupportedDocumentLanguagesAsync call and returned as
        /// is afterwards; it stays null if that call throws, so the next call fetches again.
        /// </summary>
        private List<SupportedLanguage> supportedLanguages;

        public BrivoViaTranslator(ITranslation translation, IHttpFileTransfer httpFileTransfer)
        {
            this.translation = translation;
            this.httpFileTransfer = httpFileTransfer;
        }

        /// <summary>
        /// After the first success, the cached list is returned whatever account, token or
        /// sourceExtension are passed, so a later call for another extension gets the first call's
        /// languages. Each dictionary entry becomes one SupportedLanguage, with the key as ISO code
        /// and the value as name.
        /// </summary>
        public async Task<IEnumerable<SupportedLanguage>> GetSupportedDocumentLanguagesAsync(string account, string token,
            string sourceExtension, CancellationToken ct)
        {
            if (supportedLanguages != null)
            {
                return supportedLanguages;
            }

            IDictionary<string, string> targetLanguages =
                await ListTargetLanguages(account, token, sourceExtension, ct);

            supportedLanguages = new List<SupportedLanguage>();

            foreach (KeyValuePair<string, string> kvp in targetLanguages)
            {
                var supportedLanguage = new SupportedLanguage(kvp.Key, kvp.Value);
                supportedLanguages.Add(supportedLanguage);
            }

            return supportedLanguages;
        }

        /// <summary>
        /// Unlike the document list, this is fetched from the service on every call, takes no
        /// account or token, and is not cached.
        /// </summary>
        public async Task<IEnumerable<SupportedLanguage>> GetSupportedTextLanguagesAsync(CancellationToken ct)
        {
            IDictionary<string, string> targetLanguages = await translation.ListTextTargetLanguages(ct);
            var languages = new List<SupportedLanguage>();
            foreach (KeyValuePair<string, string> kvp in targetLanguages)
            {
                languages.Add(new SupportedLanguage(kvp.Key, kvp.Value));
            }
            return languages;
        }

        public async Task<DocumentTranslationResult> TranslateFileAsync(string account, string token, FileInfo sourceFile,
            FileInfo destinationFile, IProgress<float> progressFrom0To1, CancellationToken cancellationToken,
            string targetLanguageCode, string sourceLanguageCode = Constants.AutoDetectLanguage)
        {
            // SrcExt drops all leading dots from the extension, so "report.docx" sends "docx";
            // SrcLang is null when the caller relies on the default source code.
            var request = new DocumentTranslationRequest
            {
                SrcExt = sourceFile.Extension.TrimStart('.'),
                SrcLang = sourceLanguageCode,
                TargetLang = targetLanguageCode,
                TargetFileName = destinationFile.Name,
            };

            // Each stage gets its own slice of the 0-to-1 progress range, and the slices run back
            // to back: 0.10, 0.12, 0.15, 0.35, 0.37, 0.87, 1.00. The upload and the translation
            // polling get the widest slices.
            var createResult = await TaskWithProgressExecutor.ExecuteTaskWithResultWithIncrementalProgressReporting(
                CreateRequest(account, token, request, cancellationToken),
                progressFrom0To1, 0.10f, 0.12f, TimeSpan.FromSeconds(0.75));
            
            // The create response may already be AwaitingSourceFile or Error, in which case no
            // status request is made.
            DocumentTranslationResponse translationResponse = await TaskWithProgressExecutor.ExecuteTaskWithResultWithIncrementalProgressReporting(
                GetStatusIfNotFinished(createResult, account, token, cancellationToken),
                progressFrom0To1, 0.12f, 0.15f, TimeSpan.FromSeconds(0.75));

            // Any status other than AwaitingSourceFile here can only be Error, because GetStatusIfNotFinished
            // loops until it reaches AwaitingSourceFile or Error.
            if (translationResponse.Status == FileTranslateStatus.AwaitingSourceFile)
            {
                // The upload goes to the URL that the service returned in the AwaitingSourceFile
                // response, not through the translation client.
                await TaskWithProgressExecutor.ExecuteTaskWithIncrementalProgressReporting(
                    httpFileTransfer.UploadFileAsync(translationResponse.UploadUrl, sourceFile.FullName, cancellationToken),
                    progressFrom0To1, 0.15f, 0.35f, TimeSpan.FromSeconds(1.5));

                // Tells the service the upload is done; the TaskId in this response is the one
                // polled next.
                translationResponse = await TaskWithProgressExecutor.ExecuteTaskWithResultWithIncrementalProgressReporting(
                    FileUploaded(account, token, translationResponse.TaskId, cancellationToken),
                    progressFrom0To1, 0.35f, 0.37f, TimeSpan.FromSeconds(1.5));

                // GetTranslationStatus always fetches at least one fresh status, so the status in
                // the FileUploaded response never decides completion.
                translationResponse = await TaskWithProgressExecutor.ExecuteTaskWithResultWithIncrementalProgressReporting(
                    GetTranslationStatus(translationResponse, destinationFile, account, token, cancellationToken),
                    progressFrom0To1, 0.37f, 0.87f, TimeSpan.FromSeconds(6), 50);
                
                // A non-Finished status here means the loop stopped on Error.
                if (translationResponse.Status == FileTranslateStatus.Finished)
                {
                    await TaskWithProgressExecutor.ExecuteTaskWithIncrementalProgressReporting(
                        httpFileTransfer.DownloadFileAsync(translationResponse.DownloadUrl, destinationFile.FullName, cancellationToken),
                        progressFrom0To1, 0.87f, 1.00f, TimeSpan.FromSeconds(1.5));
                }
                else
                {
                    RaiseTranslationError(translationResponse.Error, translationResponse.ErrorText);
                }
            }
            else
            {
                RaiseTranslationError(translationResponse.Error, translationResponse.ErrorText);
            }

            // Reached only after a successful download, because both error branches throw;
            // CharacterCharged comes from the final Finished response.
            return new DocumentTranslationResult(destinationFile, translationResponse.CharacterCharged);
        }

        /// <summary>
        /// Waits the interval that the service sent in its latest response, and only between
        /// non-terminal answers. There is no attempt limit: the loop ends on Finished, on Error, on
        /// a failing request, or on cancellation, which Task.Delay raises as an exception.
        /// </summary>
        private async Task<DocumentTranslationResponse> GetTranslationStatus(DocumentTranslationResponse translationResponse,
            FileInfo destinationFile, string account, string token, CancellationToken cancellationToken)
        {
            do
            {
                translationResponse = await GetStatus(account, token, translationResponse.TaskId, cancellationToken);
                if (IsStillTranslating(translationResponse.Status))
                {
                    await Task.Delay(translationResponse.StatusPollIntervalMs, cancellationToken);
                }
            } while (IsStillTranslating(translationResponse.Status));

            return translationResponse;
        }

        /// <summary>
        /// Only Finished and Error are terminal, so any other status, including unknown ones,
        /// keeps polling.
        /// </summary>
        private bool IsStillTranslating(FileTranslateStatus fileTranslateStatus)
        {
            return fileTranslateStatus != FileTranslateStatus.Finished &&
                   fileTranslateStatus != FileTranslateStatus.Error;
        }

        /// <summary>
        /// Checks before waiting, so a response already at AwaitingSourceFile or Error returns at
        /// once; otherwise each pass waits the latest StatusPollIntervalMs and fetches again, with
        /// no attempt limit.
        /// </summary>
        private async Task<DocumentTranslationResponse> GetStatusIfNotFinished(DocumentTranslationResponse translationResponse,
            string account, string token, CancellationToken cancellationToken)
        {
            while (translationResponse.Status != FileTranslateStatus.AwaitingSourceFile &&
                   translationResponse.Status != FileTranslateStatus.Error)
            {
                await Task.Delay(translationResponse.StatusPollIntervalMs, cancellationToken);
                translationResponse = await GetStatus(account, token, translationResponse.TaskId, cancellationToken);
            }

            return translationResponse;
        }

        /// <summary>
        /// This always throws, and every failure reported by the service is classed as ServerError,
        /// with the service's error code kept beside it.
        /// </summary>
        private void RaiseTranslationError(OfficeSuite.BrivoVia.Data.Translation.TranslationError error, string message)
        {
            // For an error code E and the text "bad file", the thrown exception's Message reads
            // "Reason: ServerError, Message: Error: E, Message: bad file", because
            // TranslationErrorException adds its own prefix.
            string errorDescription = $"Error: {error}, Message: {message}";
            throw new TranslationErrorException(error, errorDescription);
        }

        /// <summary>
        /// The authenticated overload needs both account and token non-empty; an empty token with a
        /// valid account falls back to the anonymous call. GetStatus, FileUploaded and
        /// ListTargetLanguages follow the same rule.
        /// </summary>
        private Task<DocumentTranslationResponse> CreateRequest(string account, string token,
            DocumentTranslationRequest request, CancellationToken ct)
        {
            if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(token))
            {
                return translation.CreateDocumentRequest(account, token, request, ct);
            }

            return translation.CreateDocumentRequest(request, ct);
        }

        private Task<DocumentTranslationResponse> GetStatus(string account, string token,
            string processId, CancellationToken ct)
        {
            if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(token))
            {
                return translation.GetStatus(account, token, processId, ct);
            }

            return translation.GetStatus(processId, ct);
        }

        private Task<DocumentTranslationResponse> FileUploaded(string account, string token,
            string processId, CancellationToken ct)
        {
            if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(token))
            {
                return translation.FileUploaded(account, token, processId, ct);
            }

            return translation.FileUploaded(processId, ct);
        }

        private async Task<IDictionary<string, string>> ListTargetLanguages(string account, string token,
            string sourceExtension, CancellationToken ct)
        {
            IDictionary<string, string> targetLanguages;
            if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(token))
            {
                targetLanguages = await translation.ListDocumentTargetLanguages(account, token, sourceExtension, ct);
            }
            else
            {
                targetLanguages = await translation.ListDocumentTargetLanguages(sourceExtension, ct);
            }
            return targetLanguages;
        }
    }
}
