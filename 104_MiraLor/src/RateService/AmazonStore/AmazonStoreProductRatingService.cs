/*
 * Narrows the store rating decision to one sales channel that also supplies a usable rating link.
 */
using QuareFen.BrivoVia;
using MiraLor.AppMode;
using MiraLor.TagManager.Providers.RateUs;
using System;

namespace MiraLor.RateService.AmazonStore
{
    public class AmazonStoreProductRatingService : StoreRateProductService
    {
        private const string AmazonChannel = "amazon";
        private readonly IBrivoViaService brivoViaService;

        public AmazonStoreProductRatingService(IStoreRateUsConfigurationProvider configProvider, IRateProductSettingsProvider settingsProvider, IApplicationMode applicationMode, IBrivoViaService brivoViaService)
            : base(configProvider, settingsProvider, applicationMode)
        {
            this.brivoViaService = brivoViaService;
        }

        public override bool ShouldRateProduct()
        {
            var channelProductData = brivoViaService.ChannelProduct;

            // The channel must equal "amazon" ignoring case, and the URL must be non-empty and
            // well-formed absolute. Because && short-circuits, the base check and its counter
            // reset run only when these three pass.
            return string.Equals(channelProductData.Channel, AmazonChannel, StringComparison.InvariantCultureIgnoreCase) &&
                !string.IsNullOrEmpty(channelProductData.RateProductUrl) &&
                Uri.IsWellFormedUriString(channelProductData.RateProductUrl, UriKind.Absolute) &&
                base.ShouldRateProduct();
        }
    }
}
