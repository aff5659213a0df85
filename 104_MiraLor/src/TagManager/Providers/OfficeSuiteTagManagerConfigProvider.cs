using System;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.TagManager.Mail;
using OfficeSuite.TagManager.ProofingOptions;
using OfficeSuite.TagManager.GarnoVia.Types;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.PersonalPromo;
using OfficeSuite.TagManager.HelpCenter;
using MiraLor.TagManager.Providers.HelpCenter;

namespace MiraLor.TagManager.Providers;

/// <summary>
/// Supplies office-suite settings read from the tag manager, each getter falling back to a built-in
/// default when the key is absent.
/// </summary>
public abstract class OfficeSuiteTagManagerConfigProvider : TagManagerConfigProvider
{
    public string EmailConsentCountries => GetEmailConsentCountries();

    public bool IsEmailConsentEnabled => GetIsEmailConsentEnabled();

    public OfficeSuiteTagManagerConfigProvider(
        Func<Owned<ITagManagerProxy>> createGarnoVia, 
        IDispatcher dispatcher) 
        : base(createGarnoVia, dispatcher, true)
    {
    }

    /// <summary>
    /// Get mail translations configuration for the app or default values if tag manager data is not present.
    /// </summary>
    /// <returns>The translations configuration.</returns>
    protected MailTranslationsConfiguration GetMailTranslationsConfigOrDefault()
    {
        var apiKeyExists = GarnoVia.TryGetString("mailTranslationsApiKey", out string apiKey);
        var maxSymbolsPerMailExists = GarnoVia.TryGetInt("mailTranslationsMaxSymbolsPerMail", out int maxSymbolsPerMail);
        var maxSymbolsPerUserExists = GarnoVia.TryGetInt("mailTranslationsMaxSymbolsPerUser", out int maxSymbolsPerUser);

        // All three values must be present; if any one is missing the whole configuration falls
        // back to the default, so a partial remote setup is never mixed with defaults.
        if (apiKeyExists && maxSymbolsPerMailExists && maxSymbolsPerUserExists)
        {
            return new MailTranslationsConfiguration(apiKey, maxSymbolsPerMail, maxSymbolsPerUser);
        }
        else
        {
            return MailTranslationsConfiguration.Default;
        }
    }

    /// <summary>
    /// Get Graph migration configuration for the app or default values if tag manager data is not present.
    /// </summary>
    /// <returns>The Graph migration configuration.</returns>
    protected GraphMigrationConfiguration GetGraphMigrationConfigOrDefault()
    {
        var isEnabledExists = GarnoVia.TryGetBool("graphMigrationEnabled", out bool isEnabled);

        if (isEnabledExists)
        {
            return new GraphMigrationConfiguration(isEnabled);
        }
        else
        {
            return GraphMigrationConfiguration.Default;
        }
    }

    /// <summary>
    /// Gets the pdfextra pro version download url or the default value if tag manager has no value.
    /// </summary>
    /// <returns>The pdfextra download url.</returns>
    protected string GetPdfExtraDirectDownloadUrlOrDefault()
    {
        var hasPdfExtraDirectDownloadUrl = GarnoVia.TryGetString(
            "pdfExtraDirectDownloadUrl",
            out string pdfExtraDirectDownloadUrl);

        // The direct-download default carries campaign and referrer query parameters, unlike the
        // plain download link below.
        string defaultPdfExtraDirectDownloadUrl = @"https://viewer-app.example/download?utm_campaign=pdf_reader_premium_user&utm_medium=windows_pdf_reader&utm_source=banner&referrer=PDF_Reader_Premium_User_Banner";

        return hasPdfExtraDirectDownloadUrl ?
            pdfExtraDirectDownloadUrl :
            defaultPdfExtraDirectDownloadUrl;
    }

    /// <summary>
    /// Gets the pdf extra download url or the default value if tag manager has no value.
    /// </summary>
    /// <returns>The pdfextra download url.</returns>
    protected string GetPdfExtraDownloadUrlOrDefault()
    {
        var hasPdfExtraDownloadUrl = GarnoVia.TryGetString("pdfExtraDownloadUrl", out string pdfExtraDownloadUrl);

        string defaultPdfExtraDownloadUrl = @"https://viewer-app.example/download";

        return hasPdfExtraDownloadUrl ?
            pdfExtraDownloadUrl :
            defaultPdfExtraDownloadUrl;
    }

    /// <summary>
    /// Gets the OfficeSuite 2020 download url or the default value if tag manager has no value.
    /// </summary>
    /// <returns>The OfficeSuite 2020 download url.</returns>
    protected string GetOfficeSuite2020DownloadUrlOrDefault()
    {
        // The code is inserted as the {0} placeholder, so a remote value for this key must itself
        // be a format string; literal braces in it would make string.Format throw.
        var countryCode = GetWebSupportedLanguageCode();
        var hasOfficeSuite2020DownloadUrl = GarnoVia.TryGetString("officesuite2020DownloadUrl", out string officeSuite2020DownloadUrl);

        string defaultOfficeSuite2020DownloadUrlFormat = "https://productsite.example/{0}/download-2020";

        return hasOfficeSuite2020DownloadUrl ?
            string.Format(officeSuite2020DownloadUrl, countryCode) :
            string.Format(defaultOfficeSuite2020DownloadUrlFormat, countryCode);
    }

    /// <summary>
    /// Gets the OfficeSuite 2021 download url or the default value if tag manager has no value.
    /// </summary>
    /// <returns>The OfficeSuite 2021 download url.</returns>
    protected string GetOfficeSuite2021DownloadUrlOrDefault()
    {
        // Same placeholder rule as the 2020 link: the remote value is used as the format, not as a
        // finished URL.
        var countryCode = GetWebSupportedLanguageCode();
        var hasOfficeSuite2021DownloadUrl = GarnoVia.TryGetString("officesuite2021DownloadUrl", out string officeSuite2021DownloadUrl);

        string defaultOfficeSuite2021DownloadUrlFormat = "https://productsite.example/{0}/download-2021";

        return hasOfficeSuite2021DownloadUrl ?
            string.Format(officeSuite2021DownloadUrl, countryCode) :
            string.Format(defaultOfficeSuite2021DownloadUrlFormat, countryCode);
    }
    
    /// <summary>
    /// Builds the plans link shown when a one-off download is chosen; the remote value is a format
    /// string taking the language code as {0}.
    /// </summary>
    protected string GetOfficeSuitePlansWhenDownloadOneOffUrlOrDefault()
    {
        var countryCode = GetWebSupportedLanguageCode();

        var hasUrl = GarnoVia.TryGetString("officeSuitePlansWhenDownloadOneOffUrl", out string? officeSuiteReferrerUrl);

        var defaultUrlFormat = "https://productsite.example/{0}/plans?referrer=downloadoneoff";

        return hasUrl
            ? string.Format(officeSuiteReferrerUrl, countryCode)
            : string.Format(defaultUrlFormat, countryCode);
    }

    /// <summary>
    /// Gets the email consent country codes from the tag manager or returns the default value. 
    /// </summary>
    /// <returns>The country codes split by ';'.</returns>
    protected string GetEmailConsentCountries()
    {
        // The value is passed through as one semicolon-separated string; splitting and matching
        // are left to the caller.
        if (GarnoVia.TryGetString("emailConsentCountries", out string emailConsentCountries))
        {
            return emailConsentCountries;
        }
        else
        {
            // The built-in list holds 28 two-letter codes and is used only when the key is absent.
            return "AT;BE;BG;HR;CY;CZ;DK;EE;FI;FR;DE;GR;HU;IE;IT;LV;LT;LU;MT;NL;PL;PT;RO;SK;SI;ES;SE;GB";
        }
    }

    /// <summary>
    /// Gets an indication of whether email consent is enabled or the default value if none is setup. 
    /// Should only be used in apps where consent limitations are active.
    /// </summary>
    /// <returns>True if email consent is enabled, else false.</returns>
    protected bool GetIsEmailConsentEnabled()
    {
        if (GarnoVia.TryGetBool("emailConsentEnabled", out bool emailConsentEnabled))
        {
            return emailConsentEnabled;
        }
        else
        {
            // A missing setting turns consent off rather than on.
            return false;
        }
    }

    /// <summary>
    /// Get proofing Options configuration for the app or default values if tag manager data is not present.
    /// </summary>
    /// <returns>The proofing Options configuration.</returns>
    protected ProofingOptionsConfiguration GetProofingOptionsConfigOrDefault()
    {
        // The key starts with a capital letter, unlike the other keys here.
        var hasHunspellDictionaryUrl = GarnoVia.TryGetString("HunspellDictionariesUrl", out string url);

        if (hasHunspellDictionaryUrl)
        {
            return new ProofingOptionsConfiguration(url);
        }
        else
        {
            return ProofingOptionsConfiguration.Default;
        }
    }
    
    /// <summary>
    /// Whether the help menu offers sending the diagnostic logs; off unless the tag manager turns it on.
    /// </summary>
    public bool IsSendDiagnosticLogsEnabled() => GarnoVia.TryGetBool("sendDiagnosticLogsEnabled", out bool enabled) && enabled;

    /// <summary>
    /// Get HelpCenter configuration for the app or default values if tag manager data is not present.
    /// </summary>
    /// <returns>The HelpCenter configuration.</returns>
    protected HelpCenterConfiguration GetHelpCenterConfigOrDefault()
    {
        // The contact link has its own fallback; the four links read below do not, and are passed
        // on as whatever the failed lookups leave in them.
        var contactSupportUrl = GetContactSupportUrlOrDefault("drarator");

        // The results of these lookups are not checked, so each link is read independently and a
        // missing one does not affect the others.
        GarnoVia.TryGetString("blogUrl", out var blogUrl);
        GarnoVia.TryGetString("provideFeedbackUrl", out var provideFeedbackUrl);
        GarnoVia.TryGetString("helpCenterUrl", out var helpCenterUrl);
        GarnoVia.TryGetString("feedbackVideoRecordUrl", out var feedbackVideoRecordUrl);

        return new DraraTorHelpCenterConfiguration(
            helpCenterUrl!,
            blogUrl!,
            contactSupportUrl,
            provideFeedbackUrl!,
            feedbackVideoRecordUrl!,
            IsInAppFeedbackRecorderEnabledOrDefault(),
            ShowFeedbackPopOverOrDefault());
    }
}
