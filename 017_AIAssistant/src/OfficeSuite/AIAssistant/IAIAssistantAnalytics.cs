namespace OfficeSuite.AIAssistant
{
    /// <summary>
    /// What the AI assistant reports: each action's click with the detected language and the
    /// input's size, and its outcome.
    /// </summary>
    public interface IAIAssistantAnalytics
    {
        void TrackAiParaphraserClick(string language, int wordCount, int tokenCount);
        void TrackAiParaphraserResult(bool success, string errorMessage, string lang);
        void TrackAiFixGrammarClick(string language, int wordCount, int tokenCount);
        void TrackAiFixGrammarResult(bool success, string errorMessage, string lang);
    }
}
