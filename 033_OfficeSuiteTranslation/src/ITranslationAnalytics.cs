/*
 * Receives usage events for the translation flow.
 */
namespace OfficeSuite.Translation
{
    public interface ITranslationAnalytics
    {
        void TrackTranslateViewShown();
        /// <summary>
        /// The view model passes -1 as fileSizeBytes when it rejects the document before a copy is
        /// saved.
        /// </summary>
        void TrackTranslateClicked(int wordCount, long fileSizeBytes, bool wordShortage);
        void TrackTranslateResult(bool success, string errorMessage, int chargedCharacters, int totalCharacters, bool missingConnection);
        void TrackTranslateResult(bool success, string errorMessage, int chargedCharacters);
    }
}
