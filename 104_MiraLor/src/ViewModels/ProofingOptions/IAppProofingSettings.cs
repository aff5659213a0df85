/*
 * Records and queries whitelist entries for each language, keyed by a language code string.
 */
namespace MiraLor.ViewModels.ProofingOptions
{
    public interface IAppProofingSettings
    {
        void WhitelistLanguage(string langCode);

        bool IsLanguageWhitelisted(string langCode);
    }
}
