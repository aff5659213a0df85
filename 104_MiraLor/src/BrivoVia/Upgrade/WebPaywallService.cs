/*
 * Builds the web paywall address from the discount code, user, device id, A/B test group, trial
 * availability, flow data and language, then opens it. For a logged-in user the account and token
 * go to the URL builder, and other users get the anonymous overload. Only the part of the address
 * before any query string is logged.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using OfficeSuite.TagManager.AppLinks;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.BrivoVia.Upgrade
{
    public class WebPaywallService(IDiscountCodeProvider discountCodeProvider, IUserProvider userProvider, IDeviceIdService deviceIdService, IABTestGroup abTestGroup, IWebUrlBuilder webUrlBuilder, IUriOpener uriOpener, ITrialAvailability trialAvailability, IFourLetterLanguageProvider languageProvider, ILogger logger) : IWebPaywallService
	{
		/// <summary>
		/// The primary-constructor parameters are copied into readonly fields.
		/// </summary>
		private readonly IDiscountCodeProvider discountCodeProvider = discountCodeProvider;
		private readonly IUserProvider userProvider = userProvider;
		private readonly IDeviceIdService deviceIdService = deviceIdService;
		private readonly IABTestGroup abTestGroup = abTestGroup;
		private readonly IWebUrlBuilder webUrlBuilder = webUrlBuilder;
		private readonly IUriOpener uriOpener = uriOpener;
		private readonly ITrialAvailability trialAvailability = trialAvailability;
		private readonly IFourLetterLanguageProvider languageProvider = languageProvider;
		private readonly ILogger logger = logger;

		public async Task Open(string clickedBy, GA4UserFlowData userFlowData, WebPaywallConfig webPaywallConfig)
		{
			string discountCode = discountCodeProvider.GetDiscountCode();
			User user = userProvider.User;
			string deviceId = deviceIdService.GetDeviceId();
			// The local variable shadows the field of the same name, so the field is reached
			// through this.
			string abTestGroup = this.abTestGroup.ABTestGroup;
			bool isTrialAvailable = trialAvailability.IsTrialAvailable;

			string paywallUrl;

			// Both overloads get CancellationToken.None, so the build cannot be cancelled from
			// here.
			if (user.IsLogged)
				paywallUrl = await webUrlBuilder.BuildWebPaywallUrl(user.Account, user.Token, webPaywallConfig.PaywallUrl, clickedBy, discountCode, deviceId, abTestGroup, isTrialAvailable, userFlowData.Flow, languageProvider.Code, userFlowData.ScreenName, CancellationToken.None);
			else
				paywallUrl = await webUrlBuilder.BuildWebPaywallUrl(webPaywallConfig.PaywallUrl, clickedBy, discountCode, deviceId, abTestGroup, isTrialAvailable, userFlowData.Flow, languageProvider.Code, userFlowData.ScreenName, CancellationToken.None);

			// Splitting on '?' leaves any query string out of the log, and the null-conditional
			// operator turns a null URL into an empty value.
			logger.LogInfo($"Opening web paywall. URL: {paywallUrl?.Split('?')[0]}");

			// OpenSafe gets the full URL, query included.
			uriOpener.OpenSafe(paywallUrl);
		}
	}
}
