/*
 * Builds checkout-cart, web-cart, web-paywall and drive URLs. It gathers device info, regional
 * settings and, in the overloads that take an account and token, an exchange code from the
 * BrivoVia service, then hands a parameter object to IOfficeSuiteUrlBuilder, which produces the
 * URL text. Each overload that takes an account starts the device-info load and the exchange-code
 * request together and awaits both before reading their results, so the two waits overlap.
 * Overloads without an account leave Account and ExchangeCode unset. Null add-on lists are
 * replaced by empty ones, and the web variants also pass the back-to-app protocol URI.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuareFen;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.OfficeSuiteUrl;
using MiraLor.OfficeSuiteUrl.WebParams;
using MiraLor.Utils;

namespace MiraLor.Cloud
{
	public class WebUrlBuilder : IWebUrlBuilder
	{
		private readonly IBrivoVia brivoVia;
		private readonly IOfficeSuiteUrlBuilder builder;
		private readonly IDeviceInfoLoader deviceInfoLoader;
		private readonly IBackToAppProtocolService backToAppProtocolService;

		public WebUrlBuilder(IBrivoVia brivoVia, IOfficeSuiteUrlBuilder builder, IDeviceInfoLoader deviceInfoLoader, IBackToAppProtocolService backToAppProtocolService)
		{
			this.brivoVia = brivoVia;
			this.builder = builder;
			this.deviceInfoLoader = deviceInfoLoader;
			this.backToAppProtocolService = backToAppProtocolService;
		}

		/// <summary>
		/// ct reaches only the exchange-code request; the device-info load takes no token.
		/// </summary>
		public async Task<string> BuildCartUrl(string account, string token, string checkoutUrl, string clickedBy, string discountCode, string deviceId, 
			string abTestGroup, string inApp, bool isTrialAvailable, string flow, string subscriptionId, string screenName, CancellationToken ct = default, int quantity = 1,
			IReadOnlyList<string> addOns = null, bool ignoreDiscounts = false, IReadOnlyList<string> selectedAddOns = null)
		{
			var deviceInfoTask = deviceInfoLoader.LoadAsync();
			var exchangeCodeTask = GetExchangeCodeForWeb(account, token, ct);
			// Because both tasks have completed after this await, the .Result reads below do not
			// block; if either task fails, this await rethrows and no URL is built.
			await Task.WhenAll(deviceInfoTask, exchangeCodeTask);

			// Region and regional format are read from system settings on every call, not cached.
			GetRegionalParams(out string region, out string regionalFormat);
			var cartUpgradeParams = new CartUpgradeParams
			{
				DeviceInfo = deviceInfoTask.Result,
				CheckoutUrl = checkoutUrl,
				TriggeredBy = clickedBy,
				DiscountCode =  discountCode,
				DeviceId = deviceId,
				AbTestGroup = abTestGroup,
				InApp = inApp,
				IsTrialAvailable = isTrialAvailable,
				Flow = flow,
				SubscriptionId = subscriptionId,
				Region = region,
				RegionalFormat = regionalFormat,
				Account = account,
				ExchangeCode = exchangeCodeTask.Result,
				ScreenName = screenName,
				Quantity = quantity,
				AddOns = addOns ?? [],
				SelectedAddOns = selectedAddOns ?? [],
				IgnoreGlobalDiscounts = ignoreDiscounts
			};

			return builder.BuildCartUrl(cartUpgradeParams);
		}

		/// <summary>
		/// Builds the same cart parameters without account data: no exchange code is requested, so
		/// Account and ExchangeCode keep their defaults.
		/// </summary>
		public async Task<string> BuildCartUrl(string checkoutUrl, string clickedBy, string discountCode, string deviceId, 
			string abTestGroup, string inApp, bool isTrialAvailable, string flow, string subscriptionId, string screenName, CancellationToken ct = default, int quantity = 1,
			IReadOnlyList<string> addOns = null, bool ignoreDiscounts = false, IReadOnlyList<string> selectedAddOns = null)
		{
			DeviceInfo2 deviceInfo = await deviceInfoLoader.LoadAsync();
			GetRegionalParams(out string region, out string regionalFormat);
			var cartUpgradeParams = new CartUpgradeParams
			{
				DeviceInfo = deviceInfo,
				CheckoutUrl = checkoutUrl,
				TriggeredBy = clickedBy,
				DiscountCode =  discountCode,
				DeviceId = deviceId,
				AbTestGroup = abTestGroup,
				InApp = inApp,
				IsTrialAvailable = isTrialAvailable,
				Flow = flow,
				SubscriptionId = subscriptionId,
				Region = region,
				RegionalFormat = regionalFormat,
				ScreenName = screenName,
				Quantity = quantity,
				AddOns = addOns ?? [],
				SelectedAddOns = selectedAddOns ?? [],
				IgnoreGlobalDiscounts = ignoreDiscounts
			};

			return builder.BuildCartUrl(cartUpgradeParams);
		}

		/// <summary>
		/// Same flow as the signed-in BuildCartUrl, but it fills WebCartUpgradeParams, which adds
		/// the back-to-app protocol URI and cartVersion, and it is passed to BuildWebCartUrl.
		/// </summary>
		public async Task<string> BuildWebCartUrl(string account, string token, string checkoutUrl, string clickedBy, string discountCode, string deviceId, 
			string abTestGroup, string inApp, bool isTrialAvailable, string flow, string subscriptionId, string screenName, string cartVersion, CancellationToken ct = default, int quantity = 1,
			IReadOnlyList<string> addOns = null, bool ignoreDiscounts = false, IReadOnlyList<string> selectedAddOns = null)
		{
			var deviceInfoTask = deviceInfoLoader.LoadAsync();
			var exchangeCodeTask = GetExchangeCodeForWeb(account, token, ct);
			await Task.WhenAll(deviceInfoTask, exchangeCodeTask);

			GetRegionalParams(out string region, out string regionalFormat);
			var cartUpgradeParams = new WebCartUpgradeParams
			{
				DeviceInfo = deviceInfoTask.Result,
				CheckoutUrl = checkoutUrl,
				TriggeredBy = clickedBy,
				DiscountCode =  discountCode,
				DeviceId = deviceId,
				AbTestGroup = abTestGroup,
				InApp = inApp,
				IsTrialAvailable = isTrialAvailable,
				Flow = flow,
				SubscriptionId = subscriptionId,
				Region = region,
				RegionalFormat = regionalFormat,
				Account = account,
				ScreenName = screenName,
				ExchangeCode = exchangeCodeTask.Result,
				BackToAppProtocolName = backToAppProtocolService.GetProtocolUri(),
				CartVersion = cartVersion,
				Quantity = quantity,
				AddOns = addOns ?? [],
				SelectedAddOns = selectedAddOns ?? [],
				IgnoreGlobalDiscounts = ignoreDiscounts
			};

			return builder.BuildWebCartUrl(cartUpgradeParams);
		}

		/// <summary>
		/// Web-cart variant without account data: only device info is awaited, and Account and
		/// ExchangeCode stay unset.
		/// </summary>
		public async Task<string> BuildWebCartUrl(string checkoutUrl, string clickedBy, string discountCode, string deviceId, 
			string abTestGroup, string inApp, bool isTrialAvailable, string flow, string subscriptionId, string screenName, string cartVersion, 
			CancellationToken ct = default, int quantity = 1,
			IReadOnlyList<string> addOns = null, bool ignoreDiscounts = false, IReadOnlyList<string> selectedAddOns = null)
		{
			DeviceInfo2 deviceInfo = await deviceInfoLoader.LoadAsync();
			GetRegionalParams(out string region, out string regionalFormat);
			var cartUpgradeParams = new WebCartUpgradeParams
			{
				DeviceInfo = deviceInfo,
				CheckoutUrl = checkoutUrl,
				TriggeredBy = clickedBy,
				DiscountCode =  discountCode,
				DeviceId = deviceId,
				AbTestGroup = abTestGroup,
				InApp = inApp,
				IsTrialAvailable = isTrialAvailable,
				Flow = flow,
				SubscriptionId = subscriptionId,
				Region = region,
				RegionalFormat = regionalFormat,
				ScreenName = screenName,
				BackToAppProtocolName = backToAppProtocolService.GetProtocolUri(),
				CartVersion = cartVersion,
				Quantity = quantity,
				AddOns = addOns ?? [],
				SelectedAddOns = selectedAddOns ?? [],
				IgnoreGlobalDiscounts = ignoreDiscounts
			};

			return builder.BuildWebCartUrl(cartUpgradeParams);
		}

		/// <summary>
		/// Paywall parameters take appLanguage in place of inApp, subscriptionId, quantity and
		/// add-ons; no account data is included.
		/// </summary>
		public async Task<string> BuildWebPaywallUrl(string paywallUrl, string clickedBy, string discountCode, string deviceId, 
			string abTestGroup, bool isTrialAvailable, string flow, string appLanguage, string screenName, CancellationToken ct)
		{
			DeviceInfo2 deviceInfo = await deviceInfoLoader.LoadAsync();
			GetRegionalParams(out string region, out string regionalFormat);
			var webPaywallParams = new WebPaywallParams
			{
				DeviceInfo = deviceInfo,
				PaywallUrl = paywallUrl,
				TriggeredBy = clickedBy,
				DiscountCode =  discountCode,
				DeviceId = deviceId,
				AbTestGroup = abTestGroup,
				IsTrialAvailable = isTrialAvailable,
				Flow = flow,
				Region = region,
				RegionalFormat = regionalFormat,
				AppLanguage = appLanguage,
				ScreenName = screenName,
				BackToAppProtocolName = backToAppProtocolService.GetProtocolUri(),
				// These calls name no tag-manager container, so no MTM parameters are added.
				MtmSetup = new MtmSetup(null, null, new Dictionary<string, string>())
			};

			return builder.BuildWebPaywallUrl(webPaywallParams);
		}

		/// <summary>
		/// Signed-in paywall: the exchange code and device info are fetched together, as in the
		/// signed-in cart builders.
		/// </summary>
		public async Task<string> BuildWebPaywallUrl(string account, string token, string paywallUrl, string clickedBy, string discountCode, string deviceId,
			string abTestGroup, bool isTrialAvailable, string flow, string appLanguage, string screenName, CancellationToken ct)
		{
			var deviceInfoTask = deviceInfoLoader.LoadAsync();
			var exchangeCodeTask = GetExchangeCodeForWeb(account, token, ct);
			await Task.WhenAll(deviceInfoTask, exchangeCodeTask);

			GetRegionalParams(out string region, out string regionalFormat);
			var webPaywallParams = new WebPaywallParams
			{
				DeviceInfo = deviceInfoTask.Result,
				PaywallUrl = paywallUrl,
				TriggeredBy = clickedBy,
				DiscountCode =  discountCode,
				DeviceId = deviceId,
				AbTestGroup = abTestGroup,
				IsTrialAvailable = isTrialAvailable,
				Flow = flow,
				Region = region,
				RegionalFormat = regionalFormat,
				Account = account,
				ExchangeCode = exchangeCodeTask.Result,
				AppLanguage = appLanguage,
				ScreenName = screenName,
				BackToAppProtocolName = backToAppProtocolService.GetProtocolUri(),
				// These calls name no tag-manager container, so no MTM parameters are added.
				MtmSetup = new MtmSetup(null, null, new Dictionary<string, string>())
			};

			return builder.BuildWebPaywallUrl(webPaywallParams);
		}

		/// <summary>
		/// Shared by every cart and paywall builder; the drive URL builders do not use regional
		/// settings.
		/// </summary>
		private void GetRegionalParams(out string region, out string regionalFormat)
		{
			region = SystemSettings.GetRegion();
			regionalFormat = SystemSettings.GetRegionalFormat();
		}

		/// <summary>
		/// Only the exchange code is awaited here; the download URL is built from the account, file
		/// key, revision and that code.
		/// </summary>
		public async Task<string> BuildDownloadDriveFileUrl(string account, string token, string fileKey, string fileRevision, CancellationToken ct)
		{
			var exchangeCode = await GetExchangeCodeForWeb(account, token, ct);
			return builder.BuildDownloadDriveFileUrl(account, fileKey, fileRevision, exchangeCode);
		}

		public async Task<string> BuildBrowserDriveUrl(string account, string token, string fileKey, CancellationToken cancellationToken)
		{
			// File details and the exchange code are requested in parallel with the same account,
			// token and cancellation token.
			var fileDetailsTask = brivoVia.FileDetails(account, token, account, fileKey, cancellationToken);
			var exchangeCodeTask = GetExchangeCodeForWeb(account, token, cancellationToken);
			var tasks = new List<Task> { fileDetailsTask, exchangeCodeTask };
			await Task.WhenAll(tasks);

			// After WhenAll these awaits return already completed results; a failure in either
			// task has already been thrown above.
			var fileDetailsResult = await fileDetailsTask;
			// When the file has no Parent, an empty string is passed as the parent directory key.
			var parentDirKey = fileDetailsResult.Parent?.Key ?? string.Empty;
			var userData = new UserData(await exchangeCodeTask, account);
			return builder.BuildBrowserDriveUrl(parentDirKey, userData);
		}

		private Task<string> GetExchangeCodeForWeb(string account, string token, CancellationToken ct)
		{
			// Every web URL built here requests its exchange code with this same fixed client
			// identifier.
			return brivoVia.GetExchangeCode(account, token, "com.example.web", ct);
		}
	}
}
