/*
 * Translation settings: the id of the default target language.
 */
namespace MiraLor.Settings
{
    public interface IOldTranslationSettings
    {
        string DefaultDestinationLanguageId { get; set; }
    }
}
