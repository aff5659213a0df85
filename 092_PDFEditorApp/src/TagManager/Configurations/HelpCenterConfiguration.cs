/*
 * Holds the help links resolved for one language. Each URL passed in is kept unless it is null, in
 * which case a built-in default replaces it. The feedback link is the only default that depends on
 * the language, and it is chosen by the culture code only when no feedback URL was supplied. All
 * values are fixed at construction and exposed as read-only properties.
 */
namespace PDFEditorApp.TagManager.Configurations
{
    public class HelpCenterConfiguration
    {
        private const string VideoTutorialsUrlDefaultValue = "https://docapp.example/help/windows/using-pdf-extra/video-tutorials?referrer=pdf-extra-windows-help-section";
        private const string UserGuideUrlDefaultValue = "https://docapp.example/user-guide?referrer=pdf-extra-windows-help-section";
        private const string HelpCenterUrlDefaultValue = "https://docapp.example/help/windows?referrer=pdf-extra-windows-help-section";
        private const string BlogUrlDefaultValue = "https://docapp.example/blog?referrer=pdf-extra-windows-help-section";
        private const string ContactSupportUrlDefaultValue = "https://support.docapp.example/hc/requests/new?tf_8019535559453=windows";
        private const string ProvideFeedbackUrlDefaultValue = "https://www.surveymonkey.com/r/2D3GJ6Y";

        // German, French or Spanish variants of the feedback page
        private const string ProvideFeedbackUrlGermanDefaultValue = "https://www.surveymonkey.com/r/HLWVXLJ";

        private const string ProvideFeedbackUrlFrenchDefaultValue = "https://www.surveymonkey.com/r/S8LLQRB";

        private const string ProvideFeedbackUrlSpanishDefaultValue = "https://www.surveymonkey.com/r/S8V8D67";

        /// <summary>
        /// Only null triggers a default, so an empty string passed for any URL is stored as an
        /// empty link. The constructor is internal, so instances are created inside this assembly,
        /// for example by the tag-manager config provider.
        /// </summary>
        internal HelpCenterConfiguration(
            string videoTutorialsUrl,
            string userGuideUrl,
            string helpCenterUrl,
            string blogUrl,
            string contactSupportUrl,
            string provideFeedbackUrl,
            string languageCode)
        {
            VideoTutorialsUrl = videoTutorialsUrl ?? VideoTutorialsUrlDefaultValue;
            UserGuideUrl = userGuideUrl ?? UserGuideUrlDefaultValue;
            HelpCenterUrl = helpCenterUrl ?? HelpCenterUrlDefaultValue;
            BlogUrl = blogUrl ?? BlogUrlDefaultValue;
            ContactSupportUrl = contactSupportUrl ?? ContactSupportUrlDefaultValue;
            ProvideFeedbackUrl = provideFeedbackUrl;

            // The supplied feedback URL is assigned first and then tested, so a non-null value
            // always wins and the language switch runs only when it was null.
            if (this.ProvideFeedbackUrl == null)
            {
                // Matching is exact and case-sensitive. "de-DE" selects the German page, but
                // "de-AT" or "de-de" fall to the general default, and a null languageCode also
                // reaches default.
                switch (languageCode)
                {
                    case "de-DE":
                        this.ProvideFeedbackUrl = ProvideFeedbackUrlGermanDefaultValue;
                        break;

                    case "fr-FR":
                        this.ProvideFeedbackUrl = ProvideFeedbackUrlFrenchDefaultValue;
                        break;

                    case "es-ES":
                        this.ProvideFeedbackUrl = ProvideFeedbackUrlSpanishDefaultValue;
                        break;

                    default:
                        this.ProvideFeedbackUrl = ProvideFeedbackUrlDefaultValue;
                        break;
                }
            }
        }

        public string VideoTutorialsUrl { get; }

        public string UserGuideUrl { get; }

        public string HelpCenterUrl { get; }

        public string BlogUrl { get; }

        public string ContactSupportUrl { get; }

        public string ProvideFeedbackUrl { get; }
    }
}
