using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Storage.Entities;
using System.IO;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Reads messages and their parts from local storage, downloading part content into caller
    /// streams.
    /// </summary>
    public interface IMailMessageLoader
    {
        /// <summary>
        /// Asynchronously loads a mail message from the local storage.
        /// </summary>
        /// <param name="messageId">
        /// The unique identifier of the message.
        /// </param>
        /// <param name="cancellationToken">
        /// A cancellation token to observe while waiting for the loading task to complete.
        /// </param>
        /// <returns>
        /// A task containing the message with the given unique identifier
        /// (if a message could be loaded for the given id).
        /// </returns>
        Task<MailMessageSummary> LoadAsync(
            ulong messageId,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the message part corresponding to the given Content-Id within the message.
        /// </summary>
        /// <param name="messageId">
        /// The id of the message.
        /// </param>
        /// <param name="cid">
        /// The Content-Id of the message part. Note that the cid must not be surrounded by brackets (e.g., image001.jpg@01CC9069.E6E7BE40).
        /// </param>
        /// <returns>The message part corresponding to the given Content-Id.</returns>
        MailMessagePart GetMessagePart(ulong messageId, string cid);

        /// <summary>
        /// Callback that will be called when the message part has been
        /// loaded or if a cancellation was requested.
        /// </summary>
        /// <param name="messagePart">
        /// The message part that we want to download.
        /// </param>
        /// <param name="outputStream">
        /// Stream where the message part will be written.
        /// </param>
        /// <param name="cancellationToken">
        /// Cancellation that can be used when we want to cancel the download process.
        /// </param>
        /// <returns>
        /// True if successful false otherwise.
        /// If cancellation was requested it returns false.
        /// </returns>
        Task<bool> LoadMessagePartAsync(
            MailMessagePart messagePart,
            Stream outputStream,
            System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns the plain html body of a message using the provided message summary.
        /// </summary>
        /// <param name="message">
        /// The message from which we want to extract the Html body.
        /// </param>
        /// <returns>
        /// Two notable cases:
        /// ==> The output can be null in the following cases:
        ///         1. The message parameter is null.
        ///         2. The message is not multipart or the message does not have a header
        ///            or a property named "htmlBody"
        ///
        ///     In all cases the output of this method is a null string when the Html body
        ///     could not be loaded.
        /// ==> The output can be empty in the following cases:
        ///         1. The message doesn't have an HtmlBody or it has
        ///            an empty string in its HtmlBody field.
        /// </returns>
        string LoadHtmlBody(MailMessageSummary message);

        /// <summary>
        /// Loads the html body construction data, extracts the text nodes from its body, joins the items
        /// and returns the string which will be sent to be translated.
        /// </summary>
        /// <param name="message">
        /// The message from which we want to extract the translated Html body.
        /// </param>
        /// <returns>
        /// Three notable cases:
        /// ==> The output can be null in the following cases:
        ///         1. The message parameter is null.
        ///         2. The message is not multipart or the message does not have a header
        ///            or a property named "htmlBody"
        ///         3. An exception is caught while loading the body.
        ///
        /// ==> The output can be empty when the body does not contain text nodes.
        ///
        /// ==> If no errors occurred and the translated body is not empty and the body does 
        ///     have text nodes the output will be the text nodes string.
        /// </returns>
        string LoadTranslatedHtmlBody(MailMessageSummary message);
    }
}
