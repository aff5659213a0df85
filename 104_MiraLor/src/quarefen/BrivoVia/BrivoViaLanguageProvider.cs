namespace QuareFen.BrivoVia
{
    /// <summary>
    /// The language that the programs send to the BrivoVia service: the UI language's
    /// four-letter code ("de-DE"), or the default UI language's when none is chosen.
    /// </summary>
    public class BrivoViaLanguageProvider
    {
        private const string DefaultLanguage = "en-US";

        public string GetLanguageOrDefault(string fourLetterLanguageCode)
        {
            return string.IsNullOrWhiteSpace(fourLetterLanguageCode) ? DefaultLanguage : fourLetterLanguageCode;
        }
    }
}
