/*
 * Holds the fixed set of UI languages the application offers, each a localized display name paired
 * with a culture code. The list opens with the system-language entry and the en-US default, and
 * its order matters to any first-match search over it.
 */
using QuareFen.Localization.Resources;
using QuareFen.Wpf;

namespace MiraLor.Localization;

public class UILanguageDefinitions
{
    public UILanguageDefinitions()
    {
        DefaultLanguage = new DisplayLanguageDetails(InternationalStrings.miSystemLanguageEN, "en-US");
        // CultureSelector.Select keeps the thread's UI culture when this entry is the stored one,
        // and UILanguageStore.GetLanguage falls back to it for codes it cannot match.
        SystemLanguage = new DisplayLanguageDetails(SharedStrings.miSystemLanguageCurrent, string.Empty);

        // Built once per instance and exposed read-only; pt-BR sits before pt-PT, so a prefix
        // search for pt finds Brazilian Portuguese.
        AllLanguages = new List<DisplayLanguageDetails>
        {
            SystemLanguage,
            DefaultLanguage,
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageBG, "bg-BG"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageCS, "cs-CZ"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageDE, "de-DE"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageES, "es-ES"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageFR, "fr-FR"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageIT, "it-IT"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageKK, "kk-KZ"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguagePL, "pl-PL"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguagePT_BR, "pt-BR"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguagePT_PT, "pt-PT"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageRU, "ru-RU"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageSV, "sv-SE"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageTH, "th-TH"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageTR, "tr-TR"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageJA, "ja-JP"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageHI,  "hi-IN"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageZH, "zh-CN"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageHE, "he-IL"),
            new DisplayLanguageDetails(InternationalStrings.miSystemLanguageAR, "ar-EG")
        };
    }

    public IEnumerable<DisplayLanguageDetails> AllLanguages { get; }

    public DisplayLanguageDetails SystemLanguage { get; }

    /// <summary>
    /// Same instance as the second list entry, so reference comparisons against list items match
    /// it.
    /// </summary>
    public DisplayLanguageDetails DefaultLanguage { get; }
}
