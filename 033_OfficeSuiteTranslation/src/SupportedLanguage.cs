/*
 * Immutable pair of a language code and a display name, used in both the source and destination
 * lists.
 */
namespace OfficeSuite.Translation;

public class SupportedLanguage
{
    public SupportedLanguage(string isoCode, string languageName)
    {
        ISOCode = isoCode;
        LanguageName = languageName;
    }

    public SupportedLanguage(Language language) : this(language.TwoLetterISOLanguageName, language.DisplayName)
    {
    }

    public string ISOCode { get; }
    public string LanguageName { get; }

    /// <summary>
    /// The auto-detect entry has an empty ISO code, and the view model passes that code as the
    /// source language when this entry is selected.
    /// </summary>
    public static SupportedLanguage CreateAutoDetectLanguage(string localizedName)
    {
        return new SupportedLanguage(string.Empty, localizedName);
    }
}
