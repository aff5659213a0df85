/*
 * Contract exposing whether email consent is enabled, with its countries held as one string.
 */
namespace MiraLor.TagManager.Providers.EmailConsent;

public interface IEmailConsentConfigProvider
{
    string EmailConsentCountries { get; }

    bool IsEmailConsentEnabled { get; }
}
