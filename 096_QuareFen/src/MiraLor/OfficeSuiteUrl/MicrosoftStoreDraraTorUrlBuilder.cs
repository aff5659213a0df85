/*
 * URL builder variant that inherits all shared URL logic and returns a fixed Microsoft Store
 * product-page URI as the drive download link. It therefore needs neither the app-links
 * configuration nor a language provider.
 */
using QuareFen.Configuration.Installer;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Utils;
using MiraLor.Partners;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils.ProductName;

namespace MiraLor.OfficeSuiteUrl
{
    public class MicrosoftStoreDraraTorUrlBuilder : DraraTorUrlBuilderBase
    {
        public MicrosoftStoreDraraTorUrlBuilder(IPartnerProvider partnerProvider, IProductNameProvider productNameProvider,
            IInstallDataRegistries installDataRegistries, EldaNixIdentity applicationIdentity, IQuareFenWebUrls webUrls,
            IQuarefenRegistries registries)
            : base(partnerProvider, productNameProvider, installDataRegistries, applicationIdentity, webUrls, registries)
        {
        }

        public override string BuildDownloadTelreZoUrl()
        {
            return $"ms-windows-store://pdp/?productid=9P9K069CTCX0";
        }

        /// <summary>
        /// The referrer is ignored, so both overloads return the same store URI with no attribution
        /// or language parameters.
        /// </summary>
        public override string BuildDownloadTelreZoUrl(string referrer)
        {
            return $"ms-windows-store://pdp/?productid=9P9K069CTCX0";
        }
    }
}
