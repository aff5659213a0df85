/*
 * Supplies the help-center links for this product: each URL passed to the constructor goes to the
 * inherited UseOrDefault together with a built-in default, and the two feedback flags pass
 * straight to the base configuration.
 */
using OfficeSuite.TagManager.HelpCenter;

namespace MiraLor.TagManager.Providers.HelpCenter
{
    internal class DraraTorHelpCenterConfiguration : HelpCenterConfiguration
    {
        private const string BlogRedirectUrlDefaultValue = "https://www.vendor.example/blog?platform=windows&product=drarator";
        private const string ProvideFeedbackUrlDefaultValue = "https://www.surveymonkey.com/r/RJM7DMK";
        private const string HelpCenterRedirectUrl = "https://support.vendor.example/hc?platform=windows&product=drarator";
        private const string ContactSupportRedirectUrl = "https://support.vendor.example/hc/requests/new?platform=windows&product=drarator";
        private const string FeedbackVideoRecordUrlDefaultValue = "https://feedback.vendor.example/record/request?requester-uuid=REQUESTER_UUID_PLACEHOLDER&conversation-name=Record+your+feedback";

        /// <summary>
        /// The help-center and blog defaults, like the public contact-support default, are built
        /// once at type load by URL-encoding a redirect target and placing it in the redirect query
        /// parameter of the accounts address, so the whole target stays a single parameter value.
        /// </summary>
        private static readonly string helpCenterUrlDefaultValue = $"https://accounts.vendor.example?redirect={System.Net.WebUtility.UrlEncode(HelpCenterRedirectUrl)}";
        private static readonly string BlogUrlDefaultValue = $"https://accounts.vendor.example?redirect={System.Net.WebUtility.UrlEncode(BlogRedirectUrlDefaultValue)}";

        /// <summary>
        /// Public so code outside this class can use the same contact-support default that the
        /// constructor pairs with contactSupportUrl.
        /// </summary>
        public static readonly string DefaultContactSupportUrl = $"https://accounts.vendor.example?redirect={System.Net.WebUtility.UrlEncode(ContactSupportRedirectUrl)}";

        public DraraTorHelpCenterConfiguration(
            string helpCenterUrl,
            string blogUrl,
            string contactSupportUrl,
            string provideFeedbackUrl,
            string feedbackVideoRecordUrl,
            bool isInAppFeedbackRecorderEnabled,
            bool showFeedbackPopOver) : base(isInAppFeedbackRecorderEnabled, showFeedbackPopOver)
        {
            HelpCenterUrl = UseOrDefault(helpCenterUrl, helpCenterUrlDefaultValue);
            BlogUrl = UseOrDefault(blogUrl, BlogUrlDefaultValue);
            ContactSupportUrl = UseOrDefault(contactSupportUrl, DefaultContactSupportUrl);
            ProvideFeedbackUrl = UseOrDefault(provideFeedbackUrl, ProvideFeedbackUrlDefaultValue);
            FeedbackVideoRecordUrl = UseOrDefault(feedbackVideoRecordUrl, FeedbackVideoRecordUrlDefaultValue);
        }
    }
}
