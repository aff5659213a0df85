/*
 * Setters that push the referrer, country code, premium mode, beta status and language into the
 * tag manager.
 */
namespace MiraLor.TagManager.Providers;

public interface ITagManagerSetup
{
    void UpdateReferrer(string referrer);

    void UpdateCountryCode(string countryCode);

    void UpdateAppMode(bool isPremiumUser);

    void UpdateIsBetaUser(bool isBetaUser);

    void UpdateLanguage(string language);
}
