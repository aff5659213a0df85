/*
 * Adapts translation settings for consumers of the translation interface. The default destination
 * language and the language shortlist live in a shared settings repository, with the shortlist
 * stored as JSON text. The application language comes from the language settings, with the
 * installed UI culture as fallback. Every property access goes back to its source, so no value is
 * cached here.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Serialization;
using OfficeSuite.Translation;
using OfficeSuite.Translation.Serialization;

using OfficeSuite.Settings;

using MiraLor.Localization;
using MiraLor.ViewModels.Translation;

namespace MiraLor.Settings;

public class TranslationSettings : OfficeSuite.Translation.ITranslationSettings
{
    private readonly ISharedSettingsRepository sharedSettingsRepository;
    /// <summary>
    /// Invoked on each ApplicationLanguageId read, so the language code is fetched fresh every
    /// time.
    /// </summary>
    private readonly Func<LanguageSettings> languageSettingsFactory;

    public TranslationSettings(ISharedSettingsRepository sharedSettingsRepository, Func<LanguageSettings> languageSettingsFactory)
    {
        this.sharedSettingsRepository = sharedSettingsRepository;
        this.languageSettingsFactory = languageSettingsFactory;
    }

    public string DefaultDestinationLanguageId
    {
        // Reads the whole shared settings object on each get.
        get => sharedSettingsRepository.Read<ITranslationSettings>().DefaultDestinationLanguageId;
        set => SetDefaultDestinationLanguageId(value);
    }

    public string ApplicationLanguageId
    {
        get
        {
            var applicationLanguageId = languageSettingsFactory().LanguageDetails.LangCode;

            // A null or empty code falls back to the installed UI culture's two-letter name, for
            // example en; the null-conditional leaves the result null if that culture is absent.
            if (string.IsNullOrEmpty(applicationLanguageId))
            {
                applicationLanguageId = System.Globalization.CultureInfo.InstalledUICulture?.TwoLetterISOLanguageName;
            }

            return applicationLanguageId;
        }
    }

    /// <summary>
    /// Fixed limits: 50,000 words, and 5 * 1024 * 1024 = 5,242,880 bytes; only the byte limit is
    /// virtual.
    /// </summary>
    public int MaxTranslateWords => 50_000;
    public virtual long MaxFileSizeBytes => 5 * 1024 * 1024;

    /// <summary>
    /// Each get deserializes a new list, so changing the returned list stores nothing; assign the
    /// property to persist a change.
    /// </summary>
    public List<Language> ShortlistOfDestinationLanguages
    {
        get => ReadShortlistOfDestinationLanguages();
        set => SetShortlistOfDestinationLanguages(value);
    }

    private void SetDefaultDestinationLanguageId(string defaultDestinationLanguageId)
    {
        sharedSettingsRepository.Write((ITranslationSettings settings) => settings.DefaultDestinationLanguageId = defaultDestinationLanguageId);
    }

    private List<Language> ReadShortlistOfDestinationLanguages()
    {
        var shortlistOfDestinationLanguagesJsonText = sharedSettingsRepository.Read<ITranslationSettings>().ShortlistOfDestinationLanguages;
        // A missing stored value yields an empty list rather than null.
        if (shortlistOfDestinationLanguagesJsonText is null)
        {
            return new List<Language>();
        }

        // Uses the source-generated JSON type info for List<Language>, then replaces each display
        // name with its localized form where one is found.
        return ObjectSerializer.DeserializeFromJson(shortlistOfDestinationLanguagesJsonText, TranslationJsonSourceGenerationContext.Default.ListLanguage)
            .Select(WithLocalizedName)
            .ToList();
    }

    private static Language WithLocalizedName(Language language)
    {
        var localizedName = TranslateLanguageLocalizationHelper.GetDisplayName(language.TwoLetterISOLanguageName, out var localizationSuccessful);
        // Keeps the stored entry unchanged when localization fails; otherwise returns a new
        // Language with the same code and the localized name.
        return localizationSuccessful ? new Language(language.TwoLetterISOLanguageName, localizedName) : language;
    }

    private void SetShortlistOfDestinationLanguages(List<Language> shortlistOfDestinationLanguages)
    {
        // Serializes the list as given, display names included, and replaces the stored JSON text
        // through a Write callback.
        sharedSettingsRepository.Write((ITranslationSettings settings) => settings.ShortlistOfDestinationLanguages = ObjectSerializer.SerializeToJson(shortlistOfDestinationLanguages, TranslationJsonSourceGenerationContext.Default.ListLanguage));
    }
}
