/*
 * Configures the shared "what's new" feature for this product. It supplies two URL templates and
 * fixes the product segment when asking the base class for a URL; the language and cancellation
 * token pass through unchanged.
 */
using OfficeSuite.Settings;
using QuareFen.Wpf.Themes;
using MiraLor.NewFeatures;
using System.Threading;
using System.Threading.Tasks;

namespace SynchronizerApp.Services
{
    public class SynchronizerWhatIsNew : WhatIsNewFeatures
    {
        /// <summary>
        /// Placeholders {0} to {3} are filled by the base class; the product segment {1} is always
        /// "telrezo" here.
        /// </summary>
        private const string UrlTemplateFormatValue = "{0}/windows/{1}/whatsnew/?version={2}&lang={3}";
        /// <summary>
        /// Identical to the plain template except for the trailing haveNewVersion=1 query flag.
        /// Both templates reach the base class only through the two protected overrides below.
        /// </summary>
        private const string HaveWhatIsNewUrlTemplateFormatValue = "{0}/windows/{1}/whatsnew/?version={2}&lang={3}&haveNewVersion=1";
        private const string TelreZo = "telrezo";
        
        public SynchronizerWhatIsNew(IApplicationSettingsRepository applicationSettingsRepository, IApplicationThemesManager themesManager) : base(applicationSettingsRepository, themesManager)
        {
        }

        protected override string UrlTemplateFormat
        {
            get
            {
                return UrlTemplateFormatValue;
            }
        }

        protected override string HaveWhatIsNewUrlTemplateFormat
        {
            get
            {
                return HaveWhatIsNewUrlTemplateFormatValue;
            }
        }

        public override Task<WhatIsNewResult> TryGetUrl(string language, CancellationToken cancellationToken)
        {
            // Only the product name is added here; building the URL and choosing between the two
            // templates is left to TryGetUrlCore.
            return base.TryGetUrlCore(TelreZo, language, cancellationToken);
        }
    }
}
