/*
 * Categories of translation failure carried by TranslationErrorException; the view model raises
 * the protection, word-limit, file-size and client cases, and the translator raises the server
 * case.
 */
namespace OfficeSuite.Translation
{
    public enum TranslationErrorReason
    {
        HardWordLimitReachedError,
        FileSizeTooLargeError,
        DocumentIsProtected,
        ServerError,
        ClientError,
        Other,
        DocumentAccessIsDenied,
        DocumentExceedsTheLimitOfWords,
        DocumentExceedsTheFileSizeLimit,
        EmptyResult
    }
}
