#if __WINDOWS__
using Windows.ApplicationModel.Store.Preview;
using Windows.Networking.Connectivity;
#endif

namespace MiraLor.WindowsStore.Campaign
{
    /// <summary>
    /// Microsoft Store app campaign Install parameters.
    /// </summary>
    public class CampaignParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CampaignParameters"/> class.
        /// </summary>
        /// <param name="campaign">campaign parameter.</param>
        /// <param name="referrer">referrer parameter.</param>
        /// <param name="mediaSource">mediaSource parameter.</param>
        /// <param name="medium">medium parameter.</param>
        public CampaignParameters(string campaign, string referrer, string mediaSource, string medium)
        {
            Campaign = campaign;
            Referrer = referrer;
            MediaSource = mediaSource;
            Medium = medium;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CampaignParameters"/> class.
        /// </summary>
        /// <param name="referrer">referrer parameter.</param>
        public CampaignParameters(string referrer)
            : this(string.Empty, referrer, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Gets the campaign.
        /// </summary>
        public string Campaign
        {
            get;
        }

        /// <summary>
        /// Gets the referrer URI.
        /// </summary>
        public string Referrer
        {
            get;
        }

        /// <summary>
        /// Gets the media source.
        /// </summary>
        public string MediaSource
        {
            get;
        }

        /// <summary>
        /// Gets the medium.
        /// </summary>
        public string Medium
        {
            get;
        }
    }
}
