/*
 * Contract for document and text translation used by the view model; sourceLanguageCode defaults
 * to Constants.AutoDetectLanguage, which is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Translation
{
    public interface ITranslator
    {
        /// <summary>
        /// The view model passes a NestedProgress here, which maps this call's 0-to-1 progress onto
        /// its own 0.1-to-1.0 slice.
        /// </summary>
        Task<DocumentTranslationResult> TranslateFileAsync(string account, string token, FileInfo sourceFile, FileInfo destinationFile,
            IProgress<float> progressFrom0To1, CancellationToken cancellationToken, string targetLanguageCode,
            string sourceLanguageCode = Constants.AutoDetectLanguage);
        
        /// <summary>
        /// BrivoViaTranslator caches its first answer and returns it for any later arguments.
        /// </summary>
        Task<IEnumerable<SupportedLanguage>> GetSupportedDocumentLanguagesAsync(string account, string token, string sourceExtension, CancellationToken ct);

        /// <summary>
        /// The languages that text, not documents, may be translated into.
        /// </summary>
        Task<IEnumerable<SupportedLanguage>> GetSupportedTextLanguagesAsync(CancellationToken ct);
    }
}
