/*
 * Holds an API key and two symbol limits, one per mail and one per user, all fixed at
 * construction.
 */
namespace OfficeSuite.TagManager.Mail;

/// <summary>
/// Represents the configuration for the mail translations feature.
/// </summary>
public class MailTranslationsConfiguration
{
    public MailTranslationsConfiguration(string apiKey, int maxSymbolsPerMail, int maxSymbolsPerUser)
    {
        ApiKey = apiKey;
        MaxSymbolsPerMail = maxSymbolsPerMail;
        MaxSymbolsPerUser = maxSymbolsPerUser;
    }

    public string ApiKey { get; }
    public int MaxSymbolsPerMail { get; }
    public int MaxSymbolsPerUser { get; }

    /// <summary>
    /// Default is created once and shared, with limits of 15000 symbols per mail and 200000 per
    /// user.
    /// </summary>
    public static MailTranslationsConfiguration Default { get; } = new(
        "YOUR_TRANSLATION_API_KEY",
        15000,
        200000
    );
}
