/*
 * Keeps the current UI language in memory, backed by the shared language settings and mirrored to
 * the registry. GetLanguage resolves the saved code once and caches the matching definition;
 * SetLanguage replaces the cache, saves the new code and records it as the installer language.
 */
using QuareFen.Wpf;

namespace MiraLor.Localization;

public class UILanguageStore : IUILanguageStore
{
    private readonly UILanguageDefinitions languageDefinitions;
    private readonly ILanguageSettings languageSettings;
    private DisplayLanguageDetails language;
    private readonly Utils.QuarefenRegistries registries;

    public UILanguageStore(UILanguageDefinitions languageDefinitions, ILanguageSettings languageSettings)
    {
        this.registries = new Utils.QuarefenRegistries();
        this.languageDefinitions = languageDefinitions;
        this.languageSettings = languageSettings;
    }

    public DisplayLanguageDetails GetLanguage()
    {
        // Resolved only while nothing is cached; a language set by SetLanguage skips the settings
        // read.
        if (language == null)
        {
            var oldCodesMappings = GetOldToNewLanguageCodesMappings();

            var detailedLanguage = languageSettings.LanguageDetails;
            // Upper-cased so older short codes can be mapped, e.g. a saved pt becomes PT and then
            // pt-BR; null settings or a null code leave the value null.
            var languageCode = detailedLanguage?.LangCode?.ToUpper();

            if (!string.IsNullOrEmpty(languageCode) && oldCodesMappings.ContainsKey(languageCode))
                languageCode = oldCodesMappings[languageCode];

            // Codes that match no definition, including null, fall back to the system-language
            // entry, so the result is never null.
            language = languageDefinitions.AllLanguages.FirstOrDefault(item => string.Equals(item.LangCode, languageCode, StringComparison.InvariantCultureIgnoreCase))
                ?? languageDefinitions.SystemLanguage;
        }

        return language;
    }

    public bool SetLanguage(DisplayLanguageDetails language)
    {
        var success = false;
        // Reference comparison: passing the cached instance again returns false and writes
        // nothing.
        if (language != this.language)
        {
            this.language = language;
            var detailedLanguage = languageSettings.LanguageDetails;
            // Settings are written only when they exist and hold a different code; if they are
            // null, the in-memory language still changes.
            if (detailedLanguage != null && detailedLanguage.LangCode != this.language.LangCode)
            {
                detailedLanguage.LangCode = language.LangCode;
                languageSettings.LanguageDetails = detailedLanguage;

                success = true;
            }
            // True only when the settings write happened and the registry write succeeded; the
            // registry write is attempted either way.
            success &= registries.TryWriteInstallerLanguage(this.language.LangCode);
        }
        return success;
    }

    private Dictionary<string, string> GetOldToNewLanguageCodesMappings()
    {
        return new Dictionary<string, string>
        {
            { "EN", "en-US" },
            { "BG", "bg-BG" },
            { "CS", "cs-CZ" },
            { "DE", "de-DE" },
            { "ES", "es-ES" },
            { "FR", "fr-FR" },
            { "IT", "it-IT" },
            { "PL", "pl-PL" },
            { "PT", "pt-BR" },
            { "RU", "ru-RU" },
            { "SV", "sv-SE" },
            { "TH", "th-TH" },
            { "JA", "ja-JP" },
            { "HI", "hi-IN" },
            { "ZH_CN", "zh-CN" },
            { "HE", "he-IL" },
            { "AR", "ar-EG" }
        };
    }
}
