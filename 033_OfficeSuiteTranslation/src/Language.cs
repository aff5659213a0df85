namespace OfficeSuite.Translation;

/// <summary>
/// A language that a document may be translated into, as the translation settings keep it in
/// their shortlist: its two-letter code and the name shown for it.
/// </summary>
public class Language
{
    public Language(string twoLetterISOLanguageName, string displayName)
    {
        TwoLetterISOLanguageName = twoLetterISOLanguageName;
        DisplayName = displayName;
    }

    public string TwoLetterISOLanguageName { get; }
    public string DisplayName { get; }
}
