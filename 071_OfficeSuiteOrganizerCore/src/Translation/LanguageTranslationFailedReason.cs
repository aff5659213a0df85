/*
 * Why a translation failed: None (0), a remote error, or a symbol limit.
 */
namespace OfficeSuite.Organizer.Core.Translation
{
    public enum LanguageTranslationFailedReason
    {
        None = 0,
        RemoteServiceError = 1,
        MaxSymbolsPerMailLimitReached = 2,
        MaxSymbolsPerUserLimitReached = 3
    }
}
