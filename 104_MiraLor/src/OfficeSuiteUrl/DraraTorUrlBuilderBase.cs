/*
 * Builds the addresses the app opens for account, drive, cart, paywall, pricing, update-feed,
 * survey and download pages. Each method collects query parameters in a ParametersBuilder and
 * joins the result to a base address taken from AppConfiguration or from the caller. Subclasses
 * supply only the two download overloads; every other builder is shared. Cart and paywall URLs are
 * built in two passes: product parameters go onto the checkout or paywall address first, then the
 * login pair (exchange code and account id) follows. Several methods also read install-time
 * attribution data and the days-since-first-startup count from registry wrappers held in fields,
 * so their output differs per machine.
 */
using QuareFen.Utils;
using MiraLor.OfficeSuiteUrl.WebParams;
using System;
using System.Threading;
using System.Web;
using System.Collections.Generic;
using QuareFen.Configuration.Installer;
using QuareFen.Core.Contracts;
using MiraLor.Utils;
using MiraLor.Partners;
using MiraLor.Utils.ProductName;

namespace MiraLor.OfficeSuiteUrl
{
	public abstract class DraraTorUrlBuilderBase : IOfficeSuiteUrlBuilder, IHelpCenterUrlBuilder
    {
		/// <summary>
		/// Fixed UTM values sent only by BuildDownloadPDFExtraUrl; the campaign value marks the
		/// link as cross-sell traffic from this app.
		/// </summary>
		private const string Utm_source = "windows";
		private const string Utm_medium = "app";
		private const string Utm_CrossSell_campaign = "Cross-sell";

		/// <summary>
		/// Path segments placed after QuarefenDriveLinkUrl: the root folder alone,
		/// root/folder/{key} for a nested folder, or the bin folder.
		/// </summary>
		private const string DriveRootFolder = "my-files";
		private const string DriveNestedFolderPreffix = "folder";
		private const string DriveBinFolder = "bin";

		/// <summary>
		/// Protected so subclasses can reach the partner provider; the other dependencies stay
		/// private to the shared builders.
		/// </summary>
		protected readonly IPartnerProvider partnerProvider;
        private readonly IProductNameProvider productNameProvider;
        private readonly IInstallDataRegistries installDataRegistries;
        /// <summary>
        /// Created here rather than injected, and read only for the days-since-first-startup count.
        /// </summary>
        private readonly QuarefenRegistries registries;
        private readonly EldaNixIdentity applicationIdentity;

        /// <summary>
        /// BuildDownloadTelreZoUrl is currently only used for hyperlink navigation or other web-navigation
        /// <see cref="MsWeb"/>
        /// </summary>
        /// <returns>url to reach TelreZo landing page</returns>
        public abstract string BuildDownloadTelreZoUrl();

        /// <summary>
        /// BuildDownloadTelreZoUrl is currently only used for hyperlink navigation or other web-navigation
        /// <see cref="MsWeb"/>
        /// </summary>
        /// <returns>url to reach TelreZo landing page</returns>
        public abstract string BuildDownloadTelreZoUrl(string referrer);

        /// <summary>
        /// Only the partner and product-name providers are null-checked. installDataRegistries and
        /// applicationIdentity are stored as given, but AppendWebPaywallAndCartCommonParams
        /// dereferences both, so cart and paywall URLs need them non-null.
        /// </summary>
        public DraraTorUrlBuilderBase(IPartnerProvider partnerProvider, IProductNameProvider productNameProvider, IInstallDataRegistries installDataRegistries, EldaNixIdentity applicationIdentity)
        {
            this.partnerProvider = partnerProvider ?? throw new ArgumentNullException("partnerProvider");
            this.productNameProvider = productNameProvider ?? throw new ArgumentNullException("productNameProvider");
            this.installDataRegistries = installDataRegistries;
            this.applicationIdentity = applicationIdentity;
            this.registries = new QuarefenRegistries();
        }

        /// <summary>
        /// The domain is joined with a bare "?" instead of through UrlHelper, so pdfExtraDomain is
        /// expected to carry no query of its own. triggeredBy is sent twice, once as the UTM term
        /// and once as the triggered-by parameter.
        /// </summary>
        public string BuildDownloadPDFExtraUrl(QuareFen.Windows.Device.IEnvironmentInfo deviceInfo, string exchangeCode, string triggeredBy, string referrer, string pdfExtraDomain)
        {
            var parametersBuilder = new ParametersBuilder();
            parametersBuilder.AppendExchangeCode(exchangeCode);
            parametersBuilder.AppendModel(deviceInfo.Model);
            parametersBuilder.AppendManufacturer(deviceInfo.Manufacturer);
            parametersBuilder.AppendVersion(deviceInfo.BuildNumber);
            parametersBuilder.AppendVersionName(deviceInfo.AppVersion);
            parametersBuilder.AppendUtm_source(Utm_source);
            parametersBuilder.AppendUtm_medium(Utm_medium);
            parametersBuilder.AppendUtm_campaign(Utm_CrossSell_campaign);
            parametersBuilder.AppendUtm_term(triggeredBy);
            parametersBuilder.AppendTriggeredBy(triggeredBy);
            parametersBuilder.AppendReferrer(referrer);

            // The day count is optional: when the registry read fails, the parameter is left out
            // rather than sent as zero.
            if (registries.TryGetDaysCountSinceFirstStartup(out int daysCount))
            {
                parametersBuilder.AppendDaysCountFromFirstStartup(daysCount);
            }

            string parameters = parametersBuilder.Build();

            return pdfExtraDomain + "?" + parameters;
        }

        /// <summary>
        /// A null or empty key opens the drive root; key "abc" gives the redirect
        /// {QuarefenDriveLinkUrl}/my-files/folder/abc. The returned URL points at the accounts site
        /// and carries the drive address as its redirect. When userData is null, both login values
        /// are null and no login pair is added.
        /// </summary>
        public string BuildBrowserDriveUrl(string currentRootKey, IUserData userData = null)
        {
            string folderPath = BuildFolderPath(currentRootKey);
            string redirectUrl = AppConfiguration.QuarefenDriveLinkUrl + "/" + folderPath;
            string parameters = BuildBrowserParameters(redirectUrl, userData?.AccountId, userData?.ExchangeCode);

            return AppConfiguration.OfficeSuiteAccountsLinkUrl + "/?" + parameters;
        }

		/// <summary>
		/// Only joins the caller's prebuilt parameter string to the domain.
		/// </summary>
		public string BuildHelpCenterUrl(string domain, string exchangeCodeParameters)
        {
            return UrlHelper.AppendQueryString(domain, exchangeCodeParameters);
        }

		/// <summary>
		/// Same shape as BuildBrowserDriveUrl, but the redirect always targets the bin folder and
		/// no folder key is involved.
		/// </summary>
		public string BuildBrowserDriveBinUrl(IUserData userData)
        {
			var redirectUrl = AppConfiguration.QuarefenDriveLinkUrl + "/" + DriveBinFolder;
			var parameters = BuildBrowserParameters(redirectUrl, userData?.AccountId, userData?.ExchangeCode);
			return AppConfiguration.OfficeSuiteAccountsLinkUrl + "/?" + parameters;
		}

		/// <summary>
		/// Unlike the browser drive builders, the exchange code and account are appended directly,
		/// without the both-or-neither check. Account, key and revision are inserted into the
		/// redirect path as given.
		/// </summary>
		public string BuildDownloadDriveFileUrl(string account, string key, string revision, string exchangeCode)
        {
			var redirectUrl = $"{AppConfiguration.QuarefenDriveLinkUrl}/file-version/{account}/{key}/{revision}";

            var parameterBuilder = new ParametersBuilder();
            parameterBuilder.AppendExchangeCode(exchangeCode);
            parameterBuilder.AppendAccountId(account);
            parameterBuilder.AppendRedirect(redirectUrl);

            var parameters = parameterBuilder.Build();

            return AppConfiguration.OfficeSuiteAccountsLinkUrl + "/?" + parameters;
        }

        public string BuildUpdatesFeedUrl(string appId, string binaryVersion, string oneOffEdition, string winBuildNumber, UpdateChannel updateChannel)
        {
            // The UI culture name is rewritten with underscores, e.g. "en-US" becomes "en_US".
            // Together with appId it goes into the URL path through UrlBuilder, not into the
            // query.
            string lang = Thread.CurrentThread.CurrentUICulture.Name;
            lang = lang.Replace('-', '_');

            var parameterBuilder = new ParametersBuilder();

            parameterBuilder.AppendBinaryVersion(binaryVersion);
            parameterBuilder.AppendWidowsBuildNumber(winBuildNumber);

            // The edition is sent only when non-blank, and the beta flag only for
            // UpdateChannel.Beta; other channels add nothing.
            if (!string.IsNullOrWhiteSpace(oneOffEdition))
            {
                parameterBuilder.AppendOneOffEdition(oneOffEdition);
            }

            if (updateChannel == UpdateChannel.Beta)
            {
                parameterBuilder.AppendBetaChannelUser();
            }

            var parameters = parameterBuilder.Build();

            var urlBuilder = new UrlBuilder();
            return urlBuilder.Build(AppConfiguration.UpdatesFeedUrl, new string[] { appId, lang }, parameters);
		}

        public string BuildManageAccountUrl(string domain, string exchangeCodeParameters)
        {
            // Joined with "/?" directly, so exchangeCodeParameters must already be a formatted
            // query string.
            var url = domain + "/?" + exchangeCodeParameters;
            return url;
        }

		public string BuildManageDevicesUrl(string domain, string account, string exchangeCode, string subscriptionId)
		{
			var parameterBuilder = new ParametersBuilder();
			parameterBuilder.AppendAccountId(account);
			parameterBuilder.AppendExchangeCode(exchangeCode);
			// The redirect is URL-encoded before being handed to the builder; subscription id 42
			// gives subscription%2f42%2flinked-devices.
			string redirect = HttpUtility.UrlEncode("subscription/" + subscriptionId + "/linked-devices");
			parameterBuilder.AppendRedirect(redirect);
			string parameters = parameterBuilder.Build();
			var url = domain + "/?" + parameters;
			return url;
		}

		/// <summary>
		/// Takes the raw exchange code and account, unlike the overload above, which takes a
		/// prebuilt parameter string.
		/// </summary>
		public string BuildManageAccountUrl(string domain, string exchangeCode, string account)
        {
            var parameterBuilder = new ParametersBuilder();
            parameterBuilder.AppendAccountId(account);
            parameterBuilder.AppendExchangeCode(exchangeCode);
            string parameters = parameterBuilder.Build();
            var url = domain + "/?" + parameters;
            return url;
        }

        public string BuildCartUrl(CartUpgradeParams cartParams)
        {
            return BuildCartUrlCore(cartUrlParams: cartParams);
        }

        /// <summary>
        /// Declared with the CartUpgradeParams base type so BuildWebCartUrl can pass its
        /// WebCartUpgradeParams through. The login query is empty unless both the exchange code and
        /// the account are non-null.
        /// </summary>
        private string BuildCartUrlCore(CartUpgradeParams cartUrlParams)
		{
			var loginParametersBuilder = new ParametersBuilder();
			AppendWebLoginParameters(loginParametersBuilder, cartUrlParams.ExchangeCode, cartUrlParams.Account);
			var loginParameters = loginParametersBuilder.Build();

			var upgradeParameters = BuildCartUpgradeParameters(cartUrlParams);

			// Order matters: upgrade parameters are attached to CheckoutUrl first and login
			// parameters after them, so the login pair always comes last in the plain cart URL.
			string urlWithUpgradeParameters = UrlHelper.AppendQueryString(cartUrlParams.CheckoutUrl, upgradeParameters);

			string urlWithCratOrigin = UrlHelper.AppendQueryString(urlWithUpgradeParameters, loginParameters);

			return urlWithCratOrigin;
		}

		public string BuildWebCartUrl(WebCartUpgradeParams webCartParams)
		{
			// Reuses the full cart URL, then appends protocol name, cart version and the in-app
			// flag, so these follow the login parameters.
			var cartUrl = BuildCartUrlCore(cartUrlParams: webCartParams);

			var extraParametersBuilder = new ParametersBuilder();
			extraParametersBuilder.AppendProtocolName(webCartParams.BackToAppProtocolName);
			extraParametersBuilder.AppendCartVersion(webCartParams.CartVersion);
			extraParametersBuilder.AppendInApp();
			string extraParameters = extraParametersBuilder.Build();

			string urlWithExtraParameters = UrlHelper.AppendQueryString(cartUrl, extraParameters);

			return urlWithExtraParameters;
        }

		/// <summary>
		/// Same two-pass layout as the cart: paywall parameters are attached to PaywallUrl first,
		/// then the login pair when both values are present.
		/// </summary>
		public string BuildWebPaywallUrl(WebPaywallParams paywallParams)
		{
			var loginParametersBuilder = new ParametersBuilder();
			AppendWebLoginParameters(loginParametersBuilder, exchangeCode: paywallParams.ExchangeCode, accountId: paywallParams.Account);
			var loginParameters = loginParametersBuilder.Build();

			var paywallParameters = BuildWebPaywallParameters(paywallParams: paywallParams);

			var urlWithPaywallParameters = UrlHelper.AppendQueryString(paywallParams.PaywallUrl, paywallParameters);

			var urlWithOrigin = UrlHelper.AppendQueryString(urlWithPaywallParameters, loginParameters);

			return urlWithOrigin;
		}

        public string BuildPriceServiceUrl(string discountCode)
        {
            var builder = new ParametersBuilder();

            // The discount code is optional; without one, the fixed service address is followed by
            // whatever an empty builder produces.
            if (!string.IsNullOrEmpty(discountCode))
            {
                builder.AppendDiscountCode(discountCode);
            }

            return "https://www.pricing-service.example/winDiscounts.php?" + builder.Build();
        }

        /// <summary>
        /// The built parameters are concatenated directly onto PricingInfoServiceUrl with no
        /// separator inserted here.
        /// </summary>
        public string BuildPricingInfoServiceUrl(IEnumerable<string> inApps, string appId, string appVersion, string discountCode, string region, string regionalFormat, bool ignoreGlobalDiscounts = false)
        {
			var parametersBuilder = new ParametersBuilder();
			parametersBuilder.AppendInAppIds(inApps);
			parametersBuilder.AppendApp(appId);
			parametersBuilder.AppendVersion(appVersion);
			parametersBuilder.AppendDecodeCurrencySign();
			parametersBuilder.AppendAdditionalInfo();

			if (!string.IsNullOrEmpty(discountCode))
			{
				parametersBuilder.AppendDiscountCode(discountCode);
				// The offset comes from BaseUtcOffset, which ignores daylight saving, so a UTC+1
				// zone sends 60 even in summer. It is sent only together with a discount code.
				parametersBuilder.AppendTimeZoneOffset(TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes);
			}

			if (ignoreGlobalDiscounts)
			{
				parametersBuilder.AppendIgnoreGlobalDiscounts();
			}

			if (!string.IsNullOrEmpty(region))
			{
				parametersBuilder.AppendRegion(region);
			}

			// A configured TestMonetizationCountry overrides the caller's regionalFormat; the
			// caller's value is used only when no test country is set.
			if (!string.IsNullOrEmpty(AppConfiguration.TestMonetizationCountry))
			{
				parametersBuilder.AppendRegionalFormat(AppConfiguration.TestMonetizationCountry);
			}
			else if (!string.IsNullOrEmpty(regionalFormat))
			{
				parametersBuilder.AppendRegionalFormat(regionalFormat);
			}

			return AppConfiguration.PricingInfoServiceUrl + parametersBuilder.Build();
        }

        public string BuildTrialConsumptionServiceUrl(string deviceId, IEnumerable<string> inApps)
        {
			var parametersBuilder = new ParametersBuilder();
			parametersBuilder.AppendDeviceId(deviceId);
			parametersBuilder.AppendInAppIds(inApps);

			// Concatenated directly onto the configured address, the same way as the pricing-info
			// URL.
			return AppConfiguration.TrialConsumptionServiceUrl + parametersBuilder.Build();
        }

		public string BuildQuickInvoiceUrl(string url, string languageCode, string countryCode)
        {
            var parametersBuilder = new ParametersBuilder();
            parametersBuilder.AppendQuickInvoiceLanguage(languageCode);
            parametersBuilder.AppendCountry(countryCode);

            return new UrlBuilder().Build(url, parametersBuilder.Build());
        }

        private string ToBase64String(byte[] bytes)
		{
			return Convert.ToBase64String(bytes, Base64FormattingOptions.None)
				.Replace('+', '-').Replace('/', '_').TrimEnd('=');
		}

        /// <summary>
        /// The login pair, when present, is placed before the redirect parameter.
        /// </summary>
        private string BuildBrowserParameters(string redirectUrl, string accountId, string exchangeCode)
        {
            var parametersBuilder = new ParametersBuilder();
            AppendWebLoginParameters(parametersBuilder, exchangeCode, accountId);
            parametersBuilder.AppendRedirect(redirectUrl);
            return parametersBuilder.Build();
        }

        private void AppendWebLoginParameters(ParametersBuilder parametersBuilder, string exchangeCode = null, string accountId = null)
        {
            // Both values must be non-null, or neither is added, so the pair is never split. Empty
            // strings still pass this check.
            bool hasLoginParameters = exchangeCode != null && accountId != null;
            if (!hasLoginParameters)
            {
                return;
            }

            parametersBuilder.AppendExchangeCode(exchangeCode);
            parametersBuilder.AppendAccountId(accountId);
        }

        /// <summary>
        /// "abc" gives my-files/folder/abc, while null or empty gives just my-files.
        /// </summary>
        private string BuildFolderPath(string rootFolderKey)
		{
			if (!string.IsNullOrEmpty(rootFolderKey))
			{
				return $"{DriveRootFolder}/{DriveNestedFolderPreffix}/{rootFolderKey}";
			}
			else
			{
				return DriveRootFolder;
			}
		}

		private string BuildCartUpgradeParameters(CartUpgradeParams cartParams)
		{
			var upgradeParametersBuilder = new ParametersBuilder();
			AppendWebPaywallAndCartCommonParams(upgradeParametersBuilder, cartParams);

			// The subscription id is optional. Quantity is sent only above 1, so a quantity of 1,
			// 0 or less adds nothing.
			if (!string.IsNullOrEmpty(cartParams.SubscriptionId))
			{
				upgradeParametersBuilder.AppendSubscriptionId(cartParams.SubscriptionId);
			}

			upgradeParametersBuilder.AppendInAppId(cartParams.InApp);

			if (cartParams.Quantity > 1)
			{
				upgradeParametersBuilder.AppendQuantity(cartParams.Quantity);
			}

			return upgradeParametersBuilder.Build();
		}

		/// <summary>
		/// Shared by the cart and paywall builders and appended before their own parameters. It
		/// mixes values from webParams with machine state: partner name, registry data, product
		/// name and test configuration.
		/// </summary>
		private void AppendWebPaywallAndCartCommonParams(ParametersBuilder parametersBuilder, PaymentCommonParams webParams)
		{
			parametersBuilder.AppendModel(webParams.DeviceInfo.Model);
			parametersBuilder.AppendManufacturer(webParams.DeviceInfo.Manufacturer);
			parametersBuilder.AppendVersionName(webParams.DeviceInfo.AppVersion);
			parametersBuilder.AppendVersion(webParams.DeviceInfo.BuildNumber);

			// The TryProvide result is ignored; the channel is added only when the name it returns
			// is non-empty.
			partnerProvider.TryProvide(out string partnerName);
			if (!string.IsNullOrEmpty(partnerName))
			{
				parametersBuilder.AppendChannel(partnerName);
			}

			var triggerESource = webParams.TriggeredBy;
			if (!string.IsNullOrEmpty(triggerESource))
			{
				// Prefixed with the app's internal name; "Banner" becomes "{InternalName}.Banner".
				// Empty values are omitted entirely.
				triggerESource = applicationIdentity.InternalName + "." + triggerESource;
				parametersBuilder.AppendTriggeredBy(triggerESource);
			}

			if (registries.TryGetDaysCountSinceFirstStartup(out int daysCount))
			{
				parametersBuilder.AppendDaysCountFromFirstStartup(daysCount);
			}

			// Each install-time attribution value is added only when its registry read succeeds;
			// ucc must also be non-empty.
			if (installDataRegistries.TryReadReferrer(out string referrer))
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

			if (installDataRegistries.TryReadUcc(out string ucc) && !string.IsNullOrEmpty(ucc))
			{
				parametersBuilder.AppendUcc(ucc);
			}

			parametersBuilder.AppendWpfProduct(productNameProvider.GetName());

			if (!string.IsNullOrEmpty(webParams.DiscountCode))
			{
				parametersBuilder.AppendDiscountCode(webParams.DiscountCode);
				// As in BuildPricingInfoServiceUrl, the base UTC offset in minutes is sent only
				// alongside a discount code.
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

			// The trial flag is sent as "1" when a trial is available and is otherwise absent,
			// never "0".
			if (webParams.IsTrialAvailable)
			{
				parametersBuilder.AppendTrial("1");
			}

			if (!string.IsNullOrEmpty(webParams.Flow))
			{
				parametersBuilder.AppendFlow(webParams.Flow);
			}

			// The device id and the OS, form, analytics and screen fields are appended
			// unconditionally. Width 1920 and height 1080 give "1920x1080".
			parametersBuilder.AppendDeviceId(webParams.DeviceId);
			parametersBuilder.AppendOS(webParams.DeviceInfo.OS);
			parametersBuilder.AppendOSVersion(webParams.DeviceInfo.WindowsVersion);
			parametersBuilder.AppendOSSystemType(webParams.DeviceInfo.Is64BitOS);
			parametersBuilder.AppendDeviceForm(webParams.DeviceInfo.Form);
			parametersBuilder.AppendScreenResolution($"{webParams.DeviceInfo.ScreenWidth}x{webParams.DeviceInfo.ScreenHeight}");
			parametersBuilder.AppendAnalyticsId(webParams.DeviceInfo.ClientId);
			parametersBuilder.AppendAnalyticsProperty(webParams.DeviceInfo.AnalyticsProperty);

			if (!string.IsNullOrEmpty(webParams.Region))
			{
				parametersBuilder.AppendRegion(webParams.Region);
			}

			// The test country overrides webParams.RegionalFormat, the same rule as in the
			// pricing-info URL.
			if (!string.IsNullOrEmpty(AppConfiguration.TestMonetizationCountry))
			{
				parametersBuilder.AppendRegionalFormat(AppConfiguration.TestMonetizationCountry);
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

		private string BuildWebPaywallParameters(WebPaywallParams paywallParams)
		{
			var paywallParametersBuilder = new ParametersBuilder();
			AppendWebPaywallAndCartCommonParams(paywallParametersBuilder, paywallParams);

			// The paywall adds app language and protocol name after the common parameters.
			paywallParametersBuilder.AppendAppLanguage(paywallParams.AppLanguage);
			paywallParametersBuilder.AppendProtocolName(paywallParams.BackToAppProtocolName);

			return paywallParametersBuilder.Build();
		}

        /// <summary>
        /// Returns an empty string when url is null or empty, even though the parameters are still
        /// built. The account id is the only optional value.
        /// </summary>
        public string BuildSurveyUsageUrl(string url, string user_pseudo_id, string application_id, string account_id, string device_id, string language)
        {
            var parametersBuilder = new ParametersBuilder();

            parametersBuilder.AppendSurveyUsageUserPseudoId(user_pseudo_id);

            parametersBuilder.AppendSurveyUsageApplicationId(application_id);

            if (!string.IsNullOrEmpty(account_id))
            {
                parametersBuilder.AppendSurveyUsageAccountId(account_id);
            }

            parametersBuilder.AppendSurveyUsageDeviceId(device_id);

            parametersBuilder.AppendLanguage(language);

            string parameters = parametersBuilder.Build();
            string urlWithParameters = string.Empty;

            if (!string.IsNullOrEmpty(url))
            {
                urlWithParameters = UrlHelper.AppendQueryString(url, parameters);
            }

            return urlWithParameters;
        }

        public string BuildEnableAutoRenewUrl(string url, string account, string token, long subscriptionId)
        {
            var parametersBuilder = new ParametersBuilder();

            parametersBuilder.AppendAccountId(account);

            parametersBuilder.AppendExchangeCode(token);

            // A fixed triggered-by tag identifies this entry point.
            parametersBuilder.AppendTriggeredBy("Application.Enable.Auto.Renewal");

            // Encoded before being handed to the builder; subscription 7 gives
            // subscription%2f7%2foverview%23enable-auto-renewal, keeping the anchor inside the
            // redirect value.
            string redirect = HttpUtility.UrlEncode($"subscription/{subscriptionId}/overview#enable-auto-renewal");
            parametersBuilder.AppendRedirect(redirect);

            string parameters = parametersBuilder.Build();
            string urlWithParameters = string.Empty;

            // Same rule as the survey URL: no base url means an empty result.
            if (!string.IsNullOrEmpty(url))
            {
                urlWithParameters = UrlHelper.AppendQueryString(url, parameters);
            }

            return urlWithParameters;
        }
    }
}
