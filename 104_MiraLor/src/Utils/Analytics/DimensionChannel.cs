/*
 * Works out the channel name for analytics. The channel product's channel comes first; if it is
 * null or empty, the partner from the partner provider is used instead. When neither gives a
 * value, Get returns null. Get is virtual, so subclasses can replace this order.
 */
using QuareFen.BrivoVia;
using MiraLor.Partners;

namespace MiraLor.Utils.Analytics
{
    public class DimensionChannel
    {
        readonly IPartnerProvider partnerProvider;
        readonly IBrivoViaService brivoViaService;

        public DimensionChannel(IPartnerProvider partnerProvider, IBrivoViaService brivoViaService)
        {
            this.partnerProvider = partnerProvider;
            this.brivoViaService = brivoViaService;
        }

        public virtual string? Get()
        {
            string? channelName = null;
            var channelProductChannel = brivoViaService.ChannelProduct.Channel;
            // An empty string counts as missing, so "" falls through to the partner lookup rather
            // than being returned.
            if (!string.IsNullOrEmpty(channelProductChannel))
            {
                channelName = channelProductChannel;
            }
            else
            {
                // Used only when TryProvide returns true; otherwise channelName stays null.
                if (partnerProvider.TryProvide(out string partner))
                {
                    channelName = partner;
                }
            }

            return channelName;
        }
    }
}
