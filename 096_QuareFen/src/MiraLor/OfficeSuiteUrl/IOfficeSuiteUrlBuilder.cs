/*
 * Builds URL strings for drive browsing, account and device management, carts, paywalls,
 * downloads, invoices, surveys and auto-renewal. It also inherits the help center and checkout URL
 * members. Cart and paywall URLs take parameter objects, and the rest take plain strings.
 */
using System.Collections.Immutable;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.OfficeSuiteUrl.WebParams;

namespace MiraLor.OfficeSuiteUrl;

public interface IOfficeSuiteUrlBuilder : IHelpCenterUrlBuilder, ICheckoutServiceUrls
{
    string BuildBrowserDriveUrl(string rootFolderKey, IUserData userData);
    string BuildBrowserDriveBinUrl(IUserData userData);
    /// <summary>
    /// One overload takes exchange code parameters that are already formatted; the other takes the
    /// code and account separately.
    /// </summary>
    string BuildManageAccountUrl(string domain, string exchangeCodeParameters);
    string BuildManageAccountUrl(string domain, string exchangeCode, string account);
    string BuildManageDevicesUrl(string domain, string account, string exchangeCode, string subscriptionId);
    string BuildCartUrl(CartUpgradeParams cartParams);
    string BuildWebCartUrl(WebCartUpgradeParams webCartParams);
    string BuildWebPaywallUrl(WebPaywallParams paywallParams);
    string BuildDownloadDriveFileUrl(string account, string key, string revision, string exchangeCode);
    /// <summary>
    /// Two download URL overloads exist for this target, one with no arguments and one that takes a
    /// referrer.
    /// </summary>
    string BuildDownloadTelreZoUrl();
    string BuildDownloadPDFExtraUrl(QuareFen.Windows.Device.IEnvironmentInfo deviceInfo, string exchangeCode, string triggeredBy, string referrer, string pdfExtraDomain);
    string BuildDownloadTelreZoUrl(string referrer);
    string BuildQuickInvoiceUrl(string url, string languageCode, string countryCode);
    string BuildSurveyUsageUrl(string url, string user_pseudo_id, string application_id, string account_id, string device_id, string language);
    /// <summary>
    /// Receives the account token itself and a numeric subscription ID, unlike the other builders,
    /// which take exchange codes.
    /// </summary>
    string BuildEnableAutoRenewUrl(string url, string account, string token, long subscriptionId);
}
