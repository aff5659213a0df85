/*
 * Resolves the channel dimension sent with analytics events, preferring the BrivoVia product
 * channel and falling back to the partner name.
 */
using QuareFen.BrivoVia;
using MiraLor.Partners;

namespace MiraLor.Utils.Analytics;

public class DimensionChannelNameProvider : IDimensionChannelNameProvider
{
    private readonly IPartnerProvider partnerProvider;
    private readonly IBrivoViaService brivoViaService;

    public DimensionChannelNameProvider(IPartnerProvider partnerProvider, IBrivoViaService brivoViaService)
    {
        this.partnerProvider = partnerProvider;
        this.brivoViaService = brivoViaService;
    }

    /// <summary>
    /// A non-empty product channel wins. Otherwise the partner name is used when TryProvide
    /// succeeds, and null is returned when neither is available.
    /// </summary>
    public virtual string? Get()
    {
        string? nameChannel = null;
        string channel = brivoViaService.ChannelProduct.Channel;
        if (!string.IsNullOrEmpty(channel))
        {
            nameChannel = channel;
        }
        else if (partnerProvider.TryProvide(out string? partnerName))
        {
            nameChannel = partnerName;
        }

        return nameChannel;
    }
}
