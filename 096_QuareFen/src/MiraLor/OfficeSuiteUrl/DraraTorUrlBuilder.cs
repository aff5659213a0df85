/*
 * Produces the web addresses the client opens for the browser drive, account and subscription
 * pages, carts, paywalls, surveys and app downloads. The abstract base holds all shared logic, and
 * subclasses decide only how the download link is made. Most methods fill a fresh
 * ParametersBuilder and attach its output with UrlHelper.AppendQueryString or a literal "/?".
 * Login values, meaning the exchange code and account id, are added by the shared helper only when
 * both are non-null. Cart and paywall share one long block of device, partner, install-attribution
 * and region parameters read from the injected registries and providers. Pricing and trial
 * requests are passed to a CheckoutServiceUrls built over the same web URLs.
 */
using QuareFen.Configuration.Installer;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Utils;
using MiraLor.OfficeSuiteUrl.WebParams;
using MiraLor.Partners;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils;
using MiraLor.Utils.ProductName;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;

namespace MiraLor.OfficeSuiteUrl
{
    /// <summary>
    /// Builds the drive download link from the app-links configuration, tagged with the sideloading
    /// synchronizer's app id, the running version, the UI language code and an optional referrer.
    /// </summary>
    public class DraraTorUrlBuilder : DraraTorUrlBuilderBase
    {
        /// <summary>
        /// This field is not null-checked in the constructor, unlike languageProvider, and it is
        /// used only when a download link is built.
        /// </summary>
        private readonly IAppLinksConfigProvider appLinksConfigProvider;
        private readonly IFourLetterLanguageProvider languageProvider;

        public DraraTorUrlBuilder(IPartnerProvider partnerProvider, IProductNameProvider productNameProvider,
            IAppLinksConfigProvider appLinksConfigProvider, IInstallDataRegistries installDataRegistries,
            EldaNixIdentity applicationIdentity, IQuareFenWebUrls webUrls, IQuarefenRegistries registries,
            IFourLetterLanguageProvider languageProvider)
            : base(partnerProvider, productNameProvider, installDataRegistries, applicationIdentity, webUrls, registries)
        {
            this.appLinksConfigProvider = appLinksConfigProvider;
            this.languageProvider = languageProvider ?? throw new ArgumentNullException(nameof(languageProvider));
        }

        /// <summary>
        /// The parameterless overload passes an empty referrer, so no referrer parameter is
        /// appended.
        /// </summary>
        public override string BuildDownloadTelreZoUrl()
        {
            return BuildDownloadTelreZoUrlCore(string.Empty);
        }

        public override string BuildDownloadTelreZoUrl(string referrer)
        {
            return BuildDownloadTelreZoUrlCore(referrer);
        }

        private string BuildDownloadTelreZoUrlCore(string referrer)
        {
            var sideloadingSynchronizer = BrivoViaAppInfoConstants.SideloadingSynchronizer;
            // The version is the currently executing assembly's version converted to its string
            // form, not a configured value.
            string version = ApplicationVersion.GetCurrentExecutingVersion().ToString();

            var builder = new ParametersBuilder();
            builder.AppendApp(sideloadingSynchronizer.AppId);
            builder.AppendVersion(version);
            builder.AppendLanguage(languageProvider.Code);
            // A referrer made only of whitespace is treated like a missing one and skipped.
            if (!string.IsNullOrWhiteSpace(referrer))
            {
                builder.AppendReferrer(referrer);
            }

            // The configured link is read on every call, so configuration changes show up in the
            // next URL built.
            string downloadLink = appLinksConfigProvider.GetTelreZoDownloadUrl();
            string urlParameters = builder.Build();
            string url = string.Empty;

            // When no download link is configured, the method returns an empty string rather than
            // a bare parameter string, so callers must treat an empty result as "no link".
            if (!string.IsNullOrEmpty(downloadLink))
            {
                url = UrlHelper.AppendQueryString(downloadLink, urlParameters);
            }

            return url;
        }
    }

    /// <summary>
    /// Shared implementation behind the desktop and Store URL builders. It implements the suite,
    /// help-center and checkout URL interfaces; only the download-link methods are left to
    /// subclasses.
    /// </summary>
    public abstract class DraraTorUrlBuilderBase : IOfficeSuiteUrlBuilder, IHelpCenterUrlBuilder, ICheckoutServiceUrls
    {
        /// <summary>
        /// Drive path segments: the root is "my-files", a nested folder is "my-files/folder/{key}",
        /// and the recycle bin is "bin".
        /// </summary>
        private const string DriveRootFolder = "my-files";
        private const string DriveNestedFolderPreffix = "folder";
        private const string DriveBinFolder = "bin";

        /// <summary>
        /// Names for the tag-manager container parameters. Variable names are turned into parameter
        /// names by adding MtmVariableParamPrefix in ToMtmParameterName.
        /// </summary>
        private const string MtmContainerIdParam = "mtm_container_id";
        private const string MtmContainerVersionParam = "mtm_container_version";
        private const string MtmVariableParamPrefix = "mtm_";
        /// <summary>
        /// Variable names listed here are skipped in the variable loop. The match is exact and
        /// case-sensitive, so "device id" is skipped but "Device Id" is not.
        /// </summary>
        private static readonly string[] MtmVariablesOnTheAddress = new[]
        {
            "device id",
        };

        /// <summary>
        /// Protected so subclasses can use it. In this base class it supplies the channel parameter
        /// for cart and paywall URLs.
        /// </summary>
        protected readonly IPartnerProvider partnerProvider;
        private readonly IProductNameProvider productNameProvider;
        private readonly IInstallDataRegistries installDataRegistries;
        private readonly IQuarefenRegistries registries;
        /// <summary>
        /// Not null-checked. Its InternalName prefixes every non-empty triggered-by value.
        /// </summary>
        private readonly EldaNixIdentity applicationIdentity;
        private readonly IQuareFenWebUrls webUrls;
        /// <summary>
        /// Created once in the constructor over the same webUrls, so pricing and trial URLs share
        /// the base addresses and the test-country override used here.
        /// </summary>
        private readonly CheckoutServiceUrls checkoutUrls;
        public abstract string BuildDownloadTelreZoUrl();
        public abstract string BuildDownloadTelreZoUrl(string referrer);

        public DraraTorUrlBuilderBase(IPartnerProvider partnerProvider, IProductNameProvider productNameProvider,
            IInstallDataRegistries installDataRegistries, EldaNixIdentity applicationIdentity,
            IQuareFenWebUrls webUrls, IQuarefenRegistries registries)
        {
            this.partnerProvider = partnerProvider ?? throw new ArgumentNullException(nameof(partnerProvider));
            this.productNameProvider = productNameProvider ?? throw new ArgumentNullException(nameof(productNameProvider));
            this.installDataRegistries = installDataRegistries;
            this.applicationIdentity = applicationIdentity;
            this.webUrls = webUrls ?? throw new ArgumentNullException(nameof(webUrls));
            this.registries = registries ?? throw new ArgumentNullException(nameof(registries));
            
            checkoutUrls = new CheckoutServiceUrls(this.webUrls);
        }

        /// <summary>
        /// Sends the browser through the accounts page with a redirect to a drive folder. For
        /// example, key "abc" gives the redirect "{TelreZoUrl}/my-files/folder/abc", and a null or
        /// empty key gives "{TelreZoUrl}/my-files". With userData null, only the redirect is sent
        /// and there are no login values.
        /// </summary>
        public string BuildBrowserDriveUrl(string currentRootKey, IUserData userData = null)
        {
            string folderPath = BuildFolderPath(currentRootKey);
            string redirectUrl = $"{webUrls.TelreZoUrl}/{folderPath}";
            string parameters = BuildBrowserParameters(redirectUrl, userData?.AccountId, userData?.ExchangeCode);
            return $"{webUrls.AccountsUrl}/?{parameters}";
        }

        /// <summary>
        /// Attaches the caller's pre-built exchange-code parameter string to the domain unchanged.
        /// </summary>
        public string BuildHelpCenterUrl(string domain, string exchangeCodeParameters)
        {
            return UrlHelper.AppendQueryString(domain, exchangeCodeParameters);
        }

        /// <summary>
        /// Same flow as BuildBrowserDriveUrl, but the redirect always points at the drive's bin
        /// folder.
        /// </summary>
        public string BuildBrowserDriveBinUrl(IUserData userData)
        {
            string redirectUrl = $"{webUrls.TelreZoUrl}/{DriveBinFolder}";
            string parameters = BuildBrowserParameters(redirectUrl, userData?.AccountId, userData?.ExchangeCode);
            return $"{webUrls.AccountsUrl}/?{parameters}";
        }

        public string BuildDownloadDriveFileUrl(string account, string key, string revision, string exchangeCode)
        {
            // Account, key and revision are placed into the path as given. This redirect carries
            // the user to the file-version page.
            string redirectFail = $"{webUrls.TelreZoUrl}/file-version/{account}/{key}/{revision}";

            var parametersBuilder = new ParametersBuilder();
            // Unlike AppendWebLoginParameters, this appends the exchange code and account id even
            // when either is null.
            parametersBuilder.AppendExchangeCode(exchangeCode);
            parametersBuilder.AppendAccountId(account);
            parametersBuilder.AppendRedirect(redirectFail);

            string parameters = parametersBuilder.Build();

            return $"{webUrls.AccountsUrl}/?{parameters}";
        }

        public string BuildManageAccountUrl(string domain, string exchangeCodeParameters)
        {
            // The parameter string is inserted as-is after "/?". This two-string overload differs
            // from the three-string one below, so argument order matters.
            return $"{domain}/?{exchangeCodeParameters}";
        }

        public string BuildManageDevicesUrl(string domain, string account, string exchangeCode, string subscriptionId)
        {
            var parametersBuilder = new ParametersBuilder();
            parametersBuilder.AppendAccountId(account);
            parametersBuilder.AppendExchangeCode(exchangeCode);
            string redirectTo = $"subscription/{subscriptionId}/linked-devices";
            // The relative redirect is URL-encoded before it is appended; for example,
            // subscriptionId "42" gives "subscription%2f42%2flinked-devices".
            string encodedRedirectTo = HttpUtility.UrlEncode(redirectTo);
            parametersBuilder.AppendRedirect(encodedRedirectTo);
            string parameters = parametersBuilder.Build();

            return $"{domain}/?{parameters}";
        }

        /// <summary>
        /// Parameter order is exchangeCode then account, but the account id is appended first.
        /// Callers must pass the strings in the declared order, because the types do not catch a
        /// swap.
        /// </summary>
        public string BuildManageAccountUrl(string domain, string exchangeCode, string account)
        {
            var parametersBuilder = new ParametersBuilder();
            parametersBuilder.AppendAccountId(account);
            parametersBuilder.AppendExchangeCode(exchangeCode);
            string parameters = parametersBuilder.Build();

            return $"{domain}/?{parameters}";
        }

        public string BuildCartUrl(CartUpgradeParams cartParams)
        {
            return BuildCartUrlCore(cartParams);
        }

        /// <summary>
        /// The result is checkout URL, then cart parameters, then login parameters. Each part is
        /// joined by UrlHelper.AppendQueryString, and login values appear only when both the
        /// exchange code and account are non-null.
        /// </summary>
        private string BuildCartUrlCore(CartUpgradeParams cartParams)
        {
            var parametersBuilderLogin = new ParametersBuilder();
            AppendWebLoginParameters(parametersBuilderLogin, cartParams.ExchangeCode, cartParams.Account);
            string additionalParameters = parametersBuilderLogin.Build();

            string parameters = BuildCartUpgradeParameters(cartParams);
            return UrlHelper.AppendQueryString(UrlHelper.AppendQueryString(cartParams.CheckoutUrl, parameters), additionalParameters);
        }

        public string BuildWebCartUrl(WebCartUpgradeParams webCartParams)
        {
            // Starts from the full cart URL, including login values, and then adds the
            // web-cart-only values.
            string strtingToAppendToUrl = BuildCartUrlCore(webCartParams);

            var parametersBuilder = new ParametersBuilder();
            parametersBuilder.AppendProtocolName(webCartParams.BackToAppProtocolName);
            parametersBuilder.AppendCartVersion(webCartParams.CartVersion);
            // Adds the in-app flag. It takes no argument, so its value is set inside
            // ParametersBuilder.
            parametersBuilder.AppendInApp();
            string webCartParameters = parametersBuilder.Build();

            return UrlHelper.AppendQueryString(strtingToAppendToUrl, webCartParameters);
        }

        /// <summary>
        /// Built the same way as the cart URL: paywall URL, then paywall parameters, then login
        /// values only when both are present.
        /// </summary>
        public string BuildWebPaywallUrl(WebPaywallParams paywallParams)
        {
            var parametersBuilderLogin = new ParametersBuilder();
            AppendWebLoginParameters(parametersBuilderLogin, paywallParams.ExchangeCode, paywallParams.Account);
            string additionalParameters = parametersBuilderLogin.Build();

            string parameters = BuildWebPaywallParameters(paywallParams);
            return UrlHelper.AppendQueryString(UrlHelper.AppendQueryString(paywallParams.PaywallUrl, parameters), additionalParameters);
        }

        /// <summary>
        /// Passes straight to the shared CheckoutServiceUrls, keeping the optional
        /// ignoreGlobalDiscounts default of false.
        /// </summary>
        public string BuildPricingInfoServiceUrl(System.Collections.Generic.IEnumerable<string> inApps, string appId, string appVersion, string discountCode, string region, string regionalFormat, bool ignoreGlobalDiscounts = false)
        {
            return checkoutUrls.BuildPricingInfoServiceUrl(inApps, appId, appVersion, discountCode, region, regionalFormat, ignoreGlobalDiscounts);
        }

        public string BuildTrialConsumptionServiceUrl(string deviceId, System.Collections.Generic.IEnumerable<string> inApps)
        {
            return checkoutUrls.BuildTrialConsumptionServiceUrl(deviceId, inApps);
        }

        /// <summary>
        /// Uses UrlBuilder instead of UrlHelper.AppendQueryString. The language and country are
        /// appended without checks for empty values.
        /// </summary>
        public string BuildQuickInvoiceUrl(string url, string languageCode, string countryCode)
        {
            var parameterBuilder = new ParametersBuilder();
            parameterBuilder.AppendQuickInvoiceLanguage(languageCode);
            parameterBuilder.AppendCountry(countryCode);

            var urlBuilder = new UrlBuilder();
            return urlBuilder.Build(url, parameterBuilder.Build());
        }

        private string ToBase64String(byte[] bytes)
        {
            return Convert.ToBase64String(bytes, Base64FormattingOptions.None).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        }

        private string BuildBrowserParameters(string redirectUrl, string accountId, string exchangeCode)
        {
            ParametersBuilder parametersBuilder = new ParametersBuilder();
            // Login values come before the redirect in the resulting query string.
            AppendWebLoginParameters(parametersBuilder, exchangeCode, accountId);
            parametersBuilder.AppendRedirect(redirectUrl);

            return parametersBuilder.Build();
        }

        /// <summary>
        /// Only a null check is made, so empty strings still count as present. If either value is
        /// null, both are left out.
        /// </summary>
        private void AppendWebLoginParameters(ParametersBuilder parametersBuilder, string exchangeCode = null, string accountId = null)
        {
            if(exchangeCode != null && accountId != null)
            {
                parametersBuilder.AppendExchangeCode(exchangeCode);
                parametersBuilder.AppendAccountId(accountId);
            }
        }

        /// <summary>
        /// For example, "abc" gives "my-files/folder/abc". Null or empty gives just "my-files", the
        /// drive root.
        /// </summary>
        private string BuildFolderPath(string rootFolderKey)
        {
            if (!string.IsNullOrEmpty(rootFolderKey))
            {
                return $"{DriveRootFolder}/{DriveNestedFolderPreffix}/{rootFolderKey}";
            }

            return DriveRootFolder;
        }

        /// <summary>
        /// Common paywall and cart values come first, then the cart-specific ones. Add-on lists are
        /// appended only when non-empty.
        /// </summary>
        private string BuildCartUpgradeParameters(CartUpgradeParams cartParams)
        {
            var parametersBuilder = new ParametersBuilder();
            AppendWebPaywallAndCartCommonParams(parametersBuilder, cartParams);

            if (!string.IsNullOrEmpty(cartParams.SubscriptionId))
            {
                parametersBuilder.AppendSubscriptionId(cartParams.SubscriptionId);
            }

            parametersBuilder.AppendInAppId(cartParams.InApp);

            if (cartParams.AddOns.Count > 0)
            {
                parametersBuilder.AppendAddOns(cartParams.AddOns);
            }

            if (cartParams.SelectedAddOns.Count > 0)
            {
                parametersBuilder.AppendAddOnsSelected(cartParams.SelectedAddOns);
            }

            if (cartParams.IgnoreGlobalDiscounts)
            {
                parametersBuilder.AppendIgnoreGlobalDiscounts();
            }

            // A quantity of 1 or less is not sent. The value is sent only for multi-seat purchases
            // such as 5.
            if (cartParams.Quantity > 1)
            {
                parametersBuilder.AppendQuantity(cartParams.Quantity);
            }


            return parametersBuilder.Build();
        }

        private void AppendWebPaywallAndCartCommonParams(ParametersBuilder parametersBuilder, PaymentCommonParams webParams)
        {
            parametersBuilder.AppendModel(webParams.DeviceInfo.Model);
            parametersBuilder.AppendManufacturer(webParams.DeviceInfo.Manufacturer);
            parametersBuilder.AppendVersionName(webParams.DeviceInfo.AppVersion);
            parametersBuilder.AppendVersion(webParams.DeviceInfo.BuildNumber);

            // The Boolean result is ignored. A channel is sent only when the out value is
            // non-empty, so the null provider's empty string adds nothing.
            partnerProvider.TryProvide(out string partner);
            if (!string.IsNullOrEmpty(partner))
            {
                parametersBuilder.AppendChannel(partner);
            }

            string triggeredBy = webParams.TriggeredBy;
            if (!string.IsNullOrEmpty(triggeredBy))
            {
                // Prefixes the application's internal name; for example, InternalName "App" and
                // trigger "Settings" become "App.Settings".
                triggeredBy = applicationIdentity.InternalName + "." + triggeredBy;
                parametersBuilder.AppendTriggeredBy(triggeredBy);
            }

            // Sent only when the registries hold the first-startup information. Otherwise the
            // parameter is left out rather than sent as 0.
            if (registries.TryGetDaysCountSinceFirstStartup(out int daysCountFromFirstStartup))
            {
                parametersBuilder.AppendDaysCountFromFirstStartup(daysCountFromFirstStartup);
            }

            // Install-attribution values from the registries are appended only when each read
            // succeeds.
            if(installDataRegistries.TryReadReferrer(out string referrer))
            {
                parametersBuilder.AppendReferrer(referrer);
            }

            if (installDataRegistries.TryReadFbp(out string fbp))
            {
                parametersBuilder.AppendFbp(fbp);
            }

            if (installDataRegistries.TryReadFbc(out string fbc))
            {
                parametersBuilder.AppendFbc(fbc);
            }

            if (installDataRegistries.TryReadAwc(out string awc))
            {
                parametersBuilder.AppendAwc(awc);
            }

            // This value alone is also checked for emptiness, so a successful read of an empty
            // string adds nothing.
            if (installDataRegistries.TryReadUcc(out string ucc) && !string.IsNullOrEmpty(ucc))
            {
                parametersBuilder.AppendUcc(ucc);
            }

            parametersBuilder.AppendWpfProduct(productNameProvider.GetName());

            if (!string.IsNullOrEmpty(webParams.DiscountCode))
            {
                parametersBuilder.AppendDiscountCode(webParams.DiscountCode);
                // Same rule as in CheckoutServiceUrls: the standard UTC offset in minutes is sent
                // only with a discount code.
                parametersBuilder.AppendTimeZoneOffset(TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes);
            }

            if (!string.IsNullOrEmpty(webParams.DeviceInfo.InstallationId))
            {
                parametersBuilder.AppendInstallerId(webParams.DeviceInfo.InstallationId);
            }

            if (!string.IsNullOrEmpty(webParams.AbTestGroup))
            {
                parametersBuilder.AppendAbTestGroup(webParams.AbTestGroup);
            }

            if(webParams.IsTrialAvailable)
            {
                // Trial availability is sent only as "1" when true. When false, the parameter is
                // left out rather than sent as 0.
                parametersBuilder.AppendTrial("1");
            }

            if(!string.IsNullOrEmpty(webParams.Flow))
            {
                parametersBuilder.AppendFlow(webParams.Flow);
            }

            parametersBuilder.AppendDeviceId(webParams.DeviceId);
            parametersBuilder.AppendOS(webParams.DeviceInfo.OS);
            parametersBuilder.AppendOSVersion(webParams.DeviceInfo.WindowsVersion);
            parametersBuilder.AppendOSSystemType(webParams.DeviceInfo.Is64BitOS);
            parametersBuilder.AppendDeviceForm(webParams.DeviceInfo.Form);

            // Width and height joined by "x", for example "1920x1080".
            string screenResolution = $"{webParams.DeviceInfo.ScreenWidth}x{webParams.DeviceInfo.ScreenHeight}";
            parametersBuilder.AppendScreenResolution(screenResolution);

            parametersBuilder.AppendAnalyticsId(webParams.DeviceInfo.ClientId);
            parametersBuilder.AppendAnalyticsProperty(webParams.DeviceInfo.AnalyticsProperty);
            
            if (!string.IsNullOrEmpty(webParams.Region))
            {
                parametersBuilder.AppendRegion(webParams.Region);
            }

            // The test country overrides the caller's regional format, in the same way as for
            // pricing URLs.
            if (!string.IsNullOrEmpty(webUrls.TestMonetizationCountry))
            {
                parametersBuilder.AppendRegionalFormat(webUrls.TestMonetizationCountry);
            }
            else if (!string.IsNullOrEmpty(webParams.RegionalFormat))
            {
                parametersBuilder.AppendRegionalFormat(webParams.RegionalFormat);
            }

            if (!string.IsNullOrEmpty(webParams.ScreenName))
            {
                parametersBuilder.AppendScreenName(webParams.ScreenName);
            }
        }

        /// <summary>
        /// Paywall parameters are the common block, then app language and return protocol, then the
        /// tag-manager values.
        /// </summary>
        private string BuildWebPaywallParameters(WebPaywallParams paywallParams)
        {
            var parametersBuilder = new ParametersBuilder();

            AppendWebPaywallAndCartCommonParams(parametersBuilder, paywallParams);

            parametersBuilder.AppendAppLanguage(paywallParams.AppLanguage);
            parametersBuilder.AppendProtocolName(paywallParams.BackToAppProtocolName);

            AppendWebPaywallMtmParams(parametersBuilder, paywallParams.MtmSetup);

            return parametersBuilder.Build();
        }

        /// <summary>
        /// Appends the container id if non-empty and the version if present, then each variable
        /// under its converted name. Variables in MtmVariablesOnTheAddress are skipped.
        /// </summary>
        private static void AppendWebPaywallMtmParams(ParametersBuilder parametersBuilder, Cloud.MtmSetup mtmSetup)
        {
            if (!string.IsNullOrEmpty(mtmSetup.ContainerId))
            {
                parametersBuilder.AppendMtm(MtmContainerIdParam, mtmSetup.ContainerId);
            }

            if (mtmSetup.ContainerVersionId.HasValue)
            {
                // Invariant culture keeps the version digits free of culture-specific formatting.
                parametersBuilder.AppendMtm(MtmContainerVersionParam, mtmSetup.ContainerVersionId.Value.ToString(CultureInfo.InvariantCulture));
            }

            foreach (var mtmVar in mtmSetup.Variables)
            {
                // We already added the variable from the address
                if (MtmVariablesOnTheAddress.Contains(mtmVar.Key))
                {
                    continue;
                }

                parametersBuilder.AppendMtm(ToMtmParameterName(mtmVar.Key), mtmVar.Value);
            }
        }

        /// <summary>
        /// Turns a variable name into a parameter name. Spaces become "_", and each uppercase
        /// letter becomes "_" plus the lowercase letter unless the builder already ends in "_". For
        /// example, "screenName" gives "mtm_screen_name", and "Device Id" gives "mtm_device_id",
        /// because "mtm_" and the space already supply the underscores.
        /// </summary>
        private static string ToMtmParameterName(string variableName)
        {
            // The capacity is only a size hint with room for a few added underscores. Longer
            // results still grow the builder.
            var sb = new StringBuilder(MtmVariableParamPrefix, MtmVariableParamPrefix.Length + variableName.Length + 4);
            foreach (var ch in variableName)
            {
                if (ch == ' ')
                {
                    sb.Append('_');
                    continue;
                }

                if (char.IsUpper(ch))
                {
                    if (sb[sb.Length - 1] != '_')
                    {
                        sb.Append('_');
                    }

                    sb.Append(char.ToLowerInvariant(ch));
                    continue;
                }

                sb.Append(ch);
            }

            // The finished name is percent-escaped, so characters such as "&" or "=" in a variable
            // name cannot split the query.
            return Uri.EscapeDataString(sb.ToString());
        }

        /// <summary>
        /// The account id is optional and is skipped when empty. The other survey values are always
        /// appended, and an empty base URL gives an empty result.
        /// </summary>
        public string BuildSurveyUsageUrl(string url, string user_pseudo_id, string application_id, string account_id, string device_id, string language)
        {
            ParametersBuilder parametersBuilder = new ParametersBuilder();
            parametersBuilder.AppendSurveyUsageUserPseudoId(user_pseudo_id);
            parametersBuilder.AppendSurveyUsageApplicationId(application_id);
            if (!string.IsNullOrEmpty(account_id))
            {
                parametersBuilder.AppendSurveyUsageAccountId(account_id);
            }
            parametersBuilder.AppendSurveyUsageDeviceId(device_id);
            parametersBuilder.AppendLanguage(language);
            
            string urlParameters = parametersBuilder.Build();

            string surveyUsageUrl = string.Empty;
            if (!string.IsNullOrEmpty(url))
            {
                surveyUsageUrl = UrlHelper.AppendQueryString(url, urlParameters);
            }

            return surveyUsageUrl;
        }

        /// <summary>
        /// Builds a subscription-page link with a fixed triggered-by value and a redirect to the
        /// auto-renewal section. An empty base URL gives an empty string.
        /// </summary>
        public string BuildEnableAutoRenewUrl(string url, string account, string token, long subscriptionId)
        {
            ParametersBuilder parametersBuilder = new ParametersBuilder();
            parametersBuilder.AppendAccountId(account);
            parametersBuilder.AppendExchangeCode(token);
            parametersBuilder.AppendTriggeredBy("Application.Enable.Auto.Renewal");

            string subscriptionUrl = $"subscription/{subscriptionId}/overview#enable-auto-renewal";

            // Encoding turns "#" into "%23", so the section anchor travels inside the redirect
            // value. For example, id 7 gives "subscription%2f7%2foverview%23enable-auto-renewal".
            parametersBuilder.AppendRedirect(System.Web.HttpUtility.UrlEncode(subscriptionUrl));

            string urlParameters = parametersBuilder.Build();

            string autoRenewUrl = string.Empty;
            if (!string.IsNullOrEmpty(url))
            {
                autoRenewUrl = UrlHelper.AppendQueryString(url, urlParameters);
            }

            return autoRenewUrl;
        }
    }
}
