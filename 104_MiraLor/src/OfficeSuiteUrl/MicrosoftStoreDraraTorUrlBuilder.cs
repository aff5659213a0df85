/*
 * Store variant of the URL builder. Both download overloads return the same fixed Store
 * product-page link, and every other URL comes from the shared base.
 */
using QuareFen.Configuration.Installer;
using MiraLor.Partners;
using MiraLor.Utils.ProductName;
using QuareFen.Core.Contracts;

namespace MiraLor.OfficeSuiteUrl
{
    public class MicrosoftStoreDraraTorUrlBuilder : DraraTorUrlBuilderBase
	{
		public MicrosoftStoreDraraTorUrlBuilder(IPartnerProvider partnerProvider, IProductNameProvider productNameProvider, IInstallDataRegistries installDataRegistries, EldaNixIdentity applicationIdentity)
            : base(partnerProvider, productNameProvider, installDataRegistries, applicationIdentity)
        {
        }

        public override string BuildDownloadTelreZoUrl()
        {
            return "ms-windows-store://pdp/?productid=9P9K069CTCX0";
        }

        /// <summary>
        /// The referrer is ignored, so no referral value reaches the Store link.
        /// </summary>
        public override string BuildDownloadTelreZoUrl(string referrer)
        {
            return "ms-windows-store://pdp/?productid=9P9K069CTCX0";
        }
	}
}
