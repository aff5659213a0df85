using System.Collections.Generic;
using System.Linq;

namespace MiraLor.TagManager.Providers
{
    /// <summary>
    /// One remote ad: the page it opens and the image shown for it.
    /// </summary>
    public sealed record Advertisement(string OpenLink, string ImageUrl);

    /// <summary>
    /// The remote ad settings. Two configs are equal when every setting and every ad, in order,
    /// match, so a provider change that serves the same ads is not taken as new.
    /// </summary>
    public sealed class AdsConfig
    {
        public static readonly AdsConfig Default = new AdsConfig(false, new List<Advertisement>(), 0, false);

        public AdsConfig(bool enabled, IEnumerable<Advertisement> ads, int rotateIntervalInMinutes, bool sendImpressions)
        {
            Enabled = enabled;
            Ads = ads.ToList();
            RotateIntervalInMinutes = rotateIntervalInMinutes;
            SendImpressions = sendImpressions;
        }

        public bool Enabled { get; }

        public IReadOnlyList<Advertisement> Ads { get; }

        public int RotateIntervalInMinutes { get; }

        public bool SendImpressions { get; }

        public override bool Equals(object obj)
        {
            return obj is AdsConfig other
                && Enabled == other.Enabled
                && RotateIntervalInMinutes == other.RotateIntervalInMinutes
                && SendImpressions == other.SendImpressions
                && Ads.SequenceEqual(other.Ads);
        }

        public override int GetHashCode()
        {
            return (Enabled, RotateIntervalInMinutes, SendImpressions, Ads.Count).GetHashCode();
        }
    }
}
