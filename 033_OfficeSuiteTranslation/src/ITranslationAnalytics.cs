namespace OfficeSuite.Translation
{
    public interface ITranslationAnalytics
    {
        void TrackTranslateViewShown();
        /// <summary>
        /// A file size of -1 means the check was rejected before any copy was saved.
        /// </summary>
        void TrackTranslateClicked(int wordCount, long fileSizeBytes, bool overLimit);
        void TrackTranslateResult(bool success, string errorCode, int chargedCharacters, int exceededWords, bool exceededLimit);
        void TrackTranslateResult(bool success, string errorCode, int chargedCharacters);
    }
}
