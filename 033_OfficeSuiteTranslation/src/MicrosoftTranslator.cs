/*
 * Translates one local document with Azure Document Translation by staging it in blob storage, and
 * lists the languages the translation service supports. TranslateFileAsync creates a new source
 * container and uploads the file. It passes SAS URIs for that container and a new target container
 * to the service, and polls until the operation ends. It then downloads the first translated blob
 * to the destination and deletes both containers, with progress moving from 0 to 1 across these
 * stages. The shared key credential built in the constructor is what container creation and SAS
 * signing both depend on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Azure;
using Azure.AI.Translation.Document;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Sas;
using QuareFen.Logging;
using QuareFen.Threading.Tasks;
using Newtonsoft.Json;

namespace OfficeSuite.Translation
{
    public class MicrosoftTranslator : ITranslator
    {
        /// <summary>
        /// Used only by GetSupportedLanguagesAsync; the document translation calls go through
        /// TranslationClient instead.
        /// </summary>
        private readonly HttpClient client = new HttpClient();

        private const string TagName = "Translate";
        private const string SupportedLanguagesURL = @"https://api.cognitive.microsofttranslator.com/Languages?api-version=2.0&scope=translation";
        /// <summary>
        /// Interval between status polls while waiting for the translation operation to finish.
        /// </summary>
        private static readonly TimeSpan PollTranslateResultTimeSpan = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Resource value given to every BlobSasBuilder here, paired with the container name so the
        /// SAS is issued for the container.
        /// </summary>
        private const string Create = "c";
        /// <summary>
        /// Placeholder {0} takes the storage account name and {1} the container name.
        /// </summary>
        private const string BlobContainerBaseUrl = @"https://{0}.blob.core.windows.net/{1}";

        private readonly string StorageAccountName;
        private readonly StorageSharedKeyCredential StorageSharedKeyCredential;
        private readonly DocumentTranslationClient TranslationClient;
        /// <summary>
        /// Null until the first successful GetSupportedLanguagesAsync call, then returned by every
        /// later call.
        /// </summary>
        private IDictionary<string, SupportedLanguage> _supportedLanguages;

        /// <summary>
        /// Builds the container URI from the account name and authenticates with the shared key;
        /// CreateIfNotExistsAsync lets the call succeed whether or not the container already
        /// exists.
        /// </summary>
        private async Task<BlobContainerClient> GetBlobContainerClientAsync(string containerName, CancellationToken cancellationToken)
        {
            var blobContainerUri = new Uri(string.Format(BlobContainerBaseUrl, StorageAccountName, containerName));
            var result = new BlobContainerClient(blobContainerUri, StorageSharedKeyCredential);
            await result.CreateIfNotExistsAsync(cancellationToken: cancellationToken);
            return result;
        }

        private static Uri GetServiceSasUriForContainer(BlobContainerClient containerClient, BlobContainerSasPermissions permissions, string storedPolicyName = null)
        {
            // Only a client holding a shared key credential can sign a service SAS, so any other
            // client makes this method throw a ClientError TranslationError.
            if (!containerClient.CanGenerateSasUri)
            {
                throw new TranslationError(TranslationErrorReason.ClientError, $"BlobContainerClient must be authorized with Shared Key credentials to create a service SAS.");
            }

            var sasBuilder = new BlobSasBuilder()
            {
                BlobContainerName = containerClient.Name,
                Resource = Create
            };

            // If no stored police is specified, create a new access policy and define its constraints.
            if (storedPolicyName == null)
            {
                // Note that the SAS token should be valid for at least as long as the DocumentTranslationOperation.PollUntilDoneAsync() polling period (2 mins) to avoid authorization failure for the service to access your blob. Thus we set these SAS tokens to expire in 1 hour.

                // Define the SAS token parameters for the created SAS.
                sasBuilder.ExpiresOn = DateTimeOffset.UtcNow.AddHours(1);
                sasBuilder.SetPermissions(permissions);
            }
            else
            {
                // With a stored policy, the permissions argument is not applied and no expiry is
                // set here.
                sasBuilder.Identifier = storedPolicyName;
            }

            return containerClient.GenerateSasUri(sasBuilder);
        }

        private static async Task UploadFileAsync(BlobContainerClient containerClient, string filePath, string blobName, CancellationToken cancellationToken)
        {
            // The overwrite flag is true, so an existing blob with the same name is replaced.
            var blobClient = containerClient.GetBlobClient(blobName);
            await blobClient.UploadAsync(filePath, true, cancellationToken);
        }

        private static async Task DownloadFileAsync(BlobClient blobClient, FileInfo sourceFile, CancellationToken cancellationToken)
        {
            // Writes the blob's content to the destination file's full path.
            await blobClient.DownloadToAsync(sourceFile.FullName, cancellationToken);
        }

        private async Task<DocumentTranslationOperation> StartTranslationAsync(Uri sourceUri, Uri targetUri, string targetLanguageCode, string sourceLanguageCode, CancellationToken cancellationToken)
        {
            var input = new DocumentTranslationInput(sourceUri, targetUri, targetLanguageCode);
            // A null or empty code leaves the input's source language unset.
            if (!string.IsNullOrEmpty(sourceLanguageCode))
                input.Source.LanguageCode = sourceLanguageCode;

            // Returns once the service has accepted the job; callers must still wait for the
            // operation to complete.
            var operation = await TranslationClient.StartTranslationAsync(input, cancellationToken);

            return operation;
        }

        /// <summary>
        /// Logs the operation totals and then one entry per document: successful documents log
        /// their URIs, target language and charged characters, the others their error code and
        /// message, which come out blank when Error is null.
        /// </summary>
        private async Task LogTranslationOperation(DocumentTranslationOperation operation)
        {
            Log.WriteRelease(TagName, $"Status: {operation.Status}");
            Log.WriteRelease(TagName, $"Created on: {operation.CreatedOn}");
            Log.WriteRelease(TagName, $"Last modified: {operation.LastModified}");
            Log.WriteRelease(TagName, $"Total documents: {operation.DocumentsTotal}");
            Log.WriteRelease(TagName, $"Succeeded: {operation.DocumentsSucceeded}");
            Log.WriteRelease(TagName, $"Failed: {operation.DocumentsFailed}");
            Log.WriteRelease(TagName, $"In Progress: {operation.DocumentsInProgress}");
            Log.WriteRelease(TagName, $"Not started: {operation.DocumentsNotStarted}");

            await foreach (DocumentStatusResult document in operation.Value)
            {
                Log.WriteRelease(TagName, $"Document Status:{document.Status}");

                if (document.Status == DocumentTranslationStatus.Succeeded)
                {
                    Log.WriteRelease(TagName, $"Document Uri: {document.TranslatedDocumentUri}");
                    Log.WriteRelease(TagName, $"To language: {document.TranslatedToLanguageCode}.");
                    Log.WriteRelease(TagName, $"Source Uri: {document.SourceDocumentUri}");
                    Log.WriteRelease(TagName, $"Characters charged: {document.CharactersCharged }");
                }
                else
                {
                    Log.WriteRelease(TagName, $"Error Code: {document.Error?.Code}");
                    Log.WriteRelease(TagName, $"Message: {document.Error?.Message}");
                }
            }
        }

        /// <summary>
        /// Returns the code and message of the first document with Failed status, or an empty
        /// string when no document has that status.
        /// </summary>
        private async Task<string> GetDocumentErrorCodeAndMessage(DocumentTranslationOperation operation)
        {
            await foreach (DocumentStatusResult document in operation.Value)
            {
                if (document.Status == DocumentTranslationStatus.Failed)
                {
                    return $"Error Code: {document.Error.Code}, Message: {document.Error.Message}";
                }
            }
            return "";
        }

        /// <summary>
        /// Sums CharactersCharged over every document the operation reports.
        /// </summary>
        private async Task<int> GetChargedCharacters(DocumentTranslationOperation operation)
        {
            int chargedCharacters = 0;
            await foreach (DocumentStatusResult document in operation.Value)
            {
                chargedCharacters += (int)document.CharactersCharged;
            }
            return chargedCharacters;
        }

        /// <summary>
        /// The storage key backs container creation and SAS signing; the translation key and
        /// endpoint authenticate the document translation client.
        /// </summary>
        public MicrosoftTranslator(string storageAccountName, string storageAccountKey, string translationKey, string translationEndpoint)
        {
            StorageAccountName = storageAccountName;
            StorageSharedKeyCredential = new StorageSharedKeyCredential(storageAccountName, storageAccountKey);

            TranslationClient = new DocumentTranslationClient(new Uri(translationEndpoint), new AzureKeyCredential(translationKey));
        }

        public async Task<DocumentTranslationResult> TranslateFileAsync(FileInfo sourceFile, FileInfo destinationFile, IProgress<float> progressFrom0To1, CancellationToken cancellationToken, string targetLanguageCode, string sourceLanguageCode = null)
        {
            // A new GUID per call gives each call its own container names, so a job lists only the
            // blobs it put there itself.
            var guid = Guid.NewGuid().ToString();
            string originalContainerName = "original-" + guid;
            // The target name also carries the language code, for example "translated-de-"
            // followed by the GUID.
            string translatedContainerName = "translated-" + targetLanguageCode + "-" + guid;
            // Declared outside the try block so the finally block can delete whichever containers
            // were created; a null client means that container was never made.
            BlobContainerClient sourceContainerClient = null;
            BlobContainerClient translatedContainerClient = null;
            DocumentTranslationOperation translateOp;
            try
            {
                sourceContainerClient = await GetBlobContainerClientAsync(originalContainerName, cancellationToken);
                progressFrom0To1?.Report(0.02f);
                // Progress rises from 0.02 toward 0.2 while the upload runs; the blob keeps the
                // source file's name.
                await TaskWithProgressExecutor.ExecuteTaskWithIncrementalProgressReporting(UploadFileAsync(sourceContainerClient, sourceFile.FullName, sourceFile.Name, cancellationToken),
                    progressFrom0To1, 0.02f, 0.2f, TimeSpan.FromSeconds(1.5), 5);
                // The source SAS grants only Read and List on the source container.
                Uri sourceUri = GetServiceSasUriForContainer(sourceContainerClient, BlobContainerSasPermissions.Read | BlobContainerSasPermissions.List);

                progressFrom0To1?.Report(0.22f);

                translatedContainerClient = await GetBlobContainerClientAsync(translatedContainerName, cancellationToken);
                progressFrom0To1?.Report(0.24f);

                // The target SAS grants Write, Create and List on the target container, which is
                // where the translated document is then read from.
                Uri targetUri = GetServiceSasUriForContainer(translatedContainerClient, BlobContainerSasPermissions.Write | BlobContainerSasPermissions.Create | BlobContainerSasPermissions.List);

                var translateOperation = await StartTranslationAsync(sourceUri, targetUri, targetLanguageCode, sourceLanguageCode, cancellationToken);
                translateOp = translateOperation;
                // The wait polls once a second and runs inside Task.Run, so the progress executor
                // can move from 0.25 toward 0.75 while it waits.
                await TaskWithProgressExecutor.ExecuteTaskWithIncrementalProgressReporting(Task.Run(async () => {
                    return await translateOp.WaitForCompletionAsync(PollTranslateResultTimeSpan, cancellationToken);
                    }, cancellationToken),
                    progressFrom0To1, 0.25f, 0.75f, TimeSpan.FromSeconds(6), 5);

                // Logging walks the per-document results before the status is checked below.
                await LogTranslationOperation(translateOp);

                if (translateOp.Status == DocumentTranslationStatus.Succeeded)
                {
                    // The target container belongs to this call alone and only one file was
                    // uploaded to the source, so the first listed blob is taken as the
                    // translation.
                    var translatedFiles = translatedContainerClient.GetBlobs();
                    await TaskWithProgressExecutor.ExecuteTaskWithIncrementalProgressReporting(DownloadFileAsync(translatedContainerClient.GetBlobClient(translatedFiles.ElementAt(0).Name), destinationFile, cancellationToken),
                        progressFrom0To1, 0.75f, 0.95f, TimeSpan.FromSeconds(1.5), 5);
                }

                // Any status other than Succeeded throws here, while the finally block still deletes both
                // containers.
                if (translateOp.Status != DocumentTranslationStatus.Succeeded)
                {
                    var errorCodeAndMessage = await GetDocumentErrorCodeAndMessage(translateOp);
                    throw new TranslationError(TranslationErrorReason.ServerError, errorCodeAndMessage);
                }

                // This is reached only for a Succeeded status, after the download, and it
                // returns destinationFile.
                var translatedFile = destinationFile;
                // The charged character count is summed only on this successful path, after the
                // download.
                int chargedCharacters = await GetChargedCharacters(translateOp);
                return new DocumentTranslationResult(translatedFile, chargedCharacters);
            }
            finally
            {
                // Deletion runs after success, failure and cancellation alike, without the
                // cancellation token; a null client becomes a completed task, and progress then
                // reaches 0.98 and finally 1.
                await (sourceContainerClient?.DeleteAsync().IgnoreException() ?? Task.CompletedTask);
                progressFrom0To1?.Report(0.98f);
                await (translatedContainerClient?.DeleteAsync().IgnoreException() ?? Task.CompletedTask);
                progressFrom0To1?.Report(1);
            }
        }

        public async Task<IDictionary<string, SupportedLanguage>> GetSupportedLanguagesAsync()
        {
            // A cached result is returned without a network call.
            if (_supportedLanguages != null)
                return _supportedLanguages;

            // The response JSON is deserialized into MicrosftSupportedLanguages, whose map is
            // keyed by language code.
            var rawResult = await client.GetAsync(SupportedLanguagesURL);
            var stringResult = await rawResult.Content.ReadAsStringAsync();
            var response = JsonConvert.DeserializeObject<MicrosftSupportedLanguages>(stringResult);

            var languages = new Dictionary<string, SupportedLanguage>();
            foreach(var pair in response.LangTwoLetterCodeToLangInfoMap)
            {
                // Codes are lowercased for both the key and ISOCode, and Add throws if two codes
                // match after lowercasing. LanguageName is the native name when the English name
                // is "English", otherwise the English name with the native name in brackets, e.g.
                // "German [Deutsch]".
                languages.Add(pair.Key.ToLower(), new SupportedLanguage
                {
                    ISOCode = pair.Key.ToLower(),
                    LanguageNameInEnglish = pair.Value.LanguageNameInEnglish,
                    LanguageNativeName = pair.Value.LanguageNativeName,
                    LanguageName = (pair.Value.LanguageNameInEnglish == "English") ? pair.Value.LanguageNativeName : pair.Value.LanguageNameInEnglish + " [" + pair.Value.LanguageNativeName + "]",
                    RTL = (pair.Value.LanguageTextDirection == MicrosoftSupportedLanguage.LanguageDirection.RTL)
                });
            }

            // The cache is set only after the whole map is built, so a failed fetch leaves it null
            // and the next call fetches again.
            _supportedLanguages = languages;
            return languages;
        }
    }
}
