using QuareFen.Configuration.Installer;
using QuareFen.Core.Contracts;
using QuareFen.Utils;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.Partners;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils.ProductName;
using OfficeSuite.Localization;

namespace MiraLor.OfficeSuiteUrl
{
    /// <summary>
    /// The legacy (from GoLauncher and Framework) way of constructing urls.
    /// Since Microsoft Store releases should not implement "Buy / Purchase" business logic there is no purpose for this class.
    /// Don't dismiss this class since Microsoft Store should still replicate this class.
    /// 
    /// DraraTor should implement this since it may re-direct to specific landing page for each package.
    /// On Microsoft Store, as on other Store's, OfficeSuite (the app and campaign) should have a "Cross-sell" between the  packages in OfficeSuite publisher's apps.
    /// Furthermore since the "Cross-sell" is referring to different publisher and the source of treffic IS NOT Microsoft Store but rather "OfficeSuite" (the app and campaign) - the correct approach
    /// is to implement the attribution, for "Microsoft Store" client channel, by using this legacy system.
    /// </summary>
    public class DraraTorUrlBuilder : DraraTorUrlBuilderBase
	{
        /// <summary>
        /// Supplies the drive download domain; read on every call rather than cached.
        /// </summary>
        private readonly IAppLinksConfigProvider appLinksConfigProvider;

        public DraraTorUrlBuilder(IPartnerProvider partnerProvider, IProductNameProvider productNameProvider, IAppLinksConfigProvider appLinksConfigProvider, IInstallDataRegistries installDataRegistries, EldaNixIdentity applicationIdentity)
            : base(partnerProvider, productNameProvider, installDataRegistries, applicationIdentity)
        {
            this.appLinksConfigProvider = appLinksConfigProvider;
        }

        public override string BuildDownloadTelreZoUrl()
        {
            // An empty referrer makes the core method skip the referrer parameter.
            return BuildDownloadTelreZoUrlCore(string.Empty);
        }

        public override string BuildDownloadTelreZoUrl(string referrer)
        {
            return BuildDownloadTelreZoUrlCore(referrer);
        }

        /// <summary>
        /// Builds app id, version, language and optional referrer onto the configured download
        /// domain.
        /// </summary>
        private string BuildDownloadTelreZoUrlCore(string referrer)
        {
            var parametersBuilder = new ParametersBuilder();

            var appInfo = new SideloadingSynchronizerAppInfo();
            parametersBuilder.AppendApp(appInfo.AppId);

            var version = QuareFen.Utils.ApplicationVersion.GetCurrentExecutingVersion().ToString();
            parametersBuilder.AppendVersion(version);

            parametersBuilder.AppendLanguage(FourLetterLanguageProvider.Instance.Code);

            // Whitespace-only referrers are treated as absent, so no empty referrer parameter is
            // sent.
            if (!string.IsNullOrWhiteSpace(referrer))
            {
                parametersBuilder.AppendReferrer(referrer);
            }

            // When no domain is configured the result is an empty string, not a bare query string,
            // so callers must handle empty.
            var domain = appLinksConfigProvider.GetTelreZoDownloadUrl();
            string parameters = parametersBuilder.Build();
            string url = string.Empty;

            if (!string.IsNullOrEmpty(domain))
            {
                url = UrlHelper.AppendQueryString(domain, parameters);
            }

            return url;
        }
	}
}
