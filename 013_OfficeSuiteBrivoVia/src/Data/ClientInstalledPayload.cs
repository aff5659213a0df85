/*
 * Builds a flat string dictionary that describes an app installation event, keyed by fixed
 * snake_case names. The parameterless constructor leaves the map empty for callers to fill, and
 * the long constructor fills all fifteen keys at once. Payload has no setter, but the dictionary
 * it returns can still be changed by callers.
 */
using System.Collections.Generic;

namespace OfficeSuite.BrivoVia.Data
{
	public class ClientInstalledPayload
	{
		private const string DeviceIdKey = "device_id";
		private const string InstallTimeKey = "install_time";
		private const string ApplicationIdKey = "application_id";
		private const string AbTestGroupKey = "ab_test_group";
		private const string CountryCodeKey = "country_code";
		private const string ReferrerKey = "referrer";
		private const string MediaSourceKey = "media_source";
		private const string MediumKey = "medium";
		private const string CampaignKey = "campaign";
		private const string DownloadSourceKey = "download_source";
		/// <summary>
		/// Named without the Key suffix, but it is used as a dictionary key exactly like the other
		/// constants.
		/// </summary>
		private const string AppVersion = "app_version";
		private const string ModuleKey = "module";
		private const string InstallationSourceKey = "installation_source";
		private const string ChannelKey = "channel";
		private const string AnalyticsPropertyKey = "analytics_property";

		/// <summary>
		/// Both constructors assign Payload, so it is never null.
		/// </summary>
		public ClientInstalledPayload()
		{
			Payload = new Dictionary<string, string>();
		}

		public ClientInstalledPayload(
			string deviceId,
			long installTime,
			string appId,
			string abTestGroup,
			string countryCode,
			string referrer,
			string mediaSource,
			string medium,
			string campaign,
			string downloadSource,
			string appVersion,
			string module,
			string installationSource,
			string channel,
			string analyticsProperty)
		{
			// installTime is stored as its decimal text, so 12345 becomes "12345". A null string
			// argument is kept as a null value, not dropped, so every key is always present.
			Payload = new Dictionary<string, string>
			{
				{ DeviceIdKey, deviceId },
				{ InstallTimeKey, installTime.ToString() },
				{ ApplicationIdKey, appId },
				{ AbTestGroupKey, abTestGroup },
				{ CountryCodeKey, countryCode },
				{ ReferrerKey, referrer },
				{ MediaSourceKey, mediaSource },
				{ MediumKey, medium },
				{ CampaignKey, campaign },
				{ DownloadSourceKey, downloadSource },
				{ AppVersion, appVersion },
				{ ModuleKey, module },
				{ InstallationSourceKey, installationSource },
				{ ChannelKey, channel },
				{ AnalyticsPropertyKey, analyticsProperty }
			};
		}

		public Dictionary<string, string> Payload { get; }
	}
}
