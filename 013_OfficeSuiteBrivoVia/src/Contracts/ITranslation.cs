using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data.Translation;

namespace OfficeSuite.BrivoVia.Contracts
{
    /// <summary>
    /// Each call with no account or token has a sibling that takes them, for use on behalf of a
    /// given account.
    /// </summary>
    public interface ITranslation
    {
        /// <summary>
        /// Request to translate a document
        /// Either translate all the listed target languages, or send a subset with a new process id of a list of already existing ones
        /// </summary>
        Task<DocumentTranslationResponse> CreateDocumentRequest(DocumentTranslationRequest request, CancellationToken ct);
        /// <summary>
        /// Same as the overload above, but run for the given account's session.
        /// </summary>
        Task<DocumentTranslationResponse> CreateDocumentRequest(string account, string token, DocumentTranslationRequest request, CancellationToken ct);

        /// <summary>
        /// Called after a document was "completed" uploading to the/a translation
        /// Translation should start either now, or when slots become available, whether in this client or in other clients.
        /// </summary>
        Task<DocumentTranslationResponse> FileUploaded(string processId, CancellationToken ct);
        /// <summary>
        /// Same as the overload above, for the given account's session.
        /// </summary>
        Task<DocumentTranslationResponse> FileUploaded(string account, string token, string processId, CancellationToken ct);

        /// <summary>
        /// See status of translation jobs
        /// </summary>
        Task<DocumentTranslationResponse> GetStatus(string processId, CancellationToken ct);
        /// <summary>
        /// Same as the overload above, for the given account's session.
        /// </summary>
        Task<DocumentTranslationResponse> GetStatus(string account, string token, string processId, CancellationToken ct);

        /// <summary>
        /// List target languages
        /// </summary>
        /// <param name="sourceExtension">Limit to target languages of the given extension</param>
        Task<IDictionary<string, string>> ListDocumentTargetLanguages(string sourceExtension, CancellationToken ct);
        /// <summary>
        /// Same as the overload above, for the given account's session.
        /// </summary>
        Task<IDictionary<string, string>> ListDocumentTargetLanguages(string account, string token, string sourceExtension, CancellationToken ct);

        /// <summary>
        /// Translate text between two languages
        /// </summary>
        Task<TextTranslationResponse> TranslateText(string account, string token, TextTranslationRequest request, CancellationToken ct);

        /// <summary>
        /// Get Translate Text limits
        /// </summary>
        Task<IDictionary<string, int>> GetTranslateTextLimit(CancellationToken ct);

        /// <summary>
        /// Keys and values are language entries for text translation, not document translation.
        /// </summary>
        Task<IDictionary<string, string>> ListTextTargetLanguages(CancellationToken ct);

    }
}
