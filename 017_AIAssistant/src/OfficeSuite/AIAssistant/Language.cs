namespace OfficeSuite.AIAssistant;

/// <summary>
/// A language that an AI service offers; its code is handed to the service with the text.
/// </summary>
public class Language
{
    public Language(string languageCode)
    {
        LanguageCode = languageCode;
    }

    public string LanguageCode { get; }
}
