/*
 * Persisted translation preferences: a default destination language id and a shortlist of
 * destination languages in one string.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("ITranslationSettings")]
    public interface ITranslationSettings : ISettings
    {
        string DefaultDestinationLanguageId { get; set; }
        string ShortlistOfDestinationLanguages { get; set; }
    }
}
