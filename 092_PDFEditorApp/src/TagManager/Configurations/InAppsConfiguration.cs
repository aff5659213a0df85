/*
 * Holds the Windows store product ids for the premium, multi-year, one-off, ultimate and upgrade
 * plans, plus a discount code. Each value is replaced by a built-in default only when the given
 * value is null, so empty strings pass through unchanged. All values are set once in the
 * constructor.
 */
namespace PDFEditorApp.TagManager.Configurations
{
    public class InAppsConfiguration
    {
        /// <summary>
        /// The parameter order differs from the property order: discountCode comes fourth, before
        /// the two- and three-year premium ids. Callers passing arguments by position must follow
        /// this signature, not the property list.
        /// </summary>
        public InAppsConfiguration(string inAppPremium, string inAppOneOff, string inAppUltimate, string discountCode, string inAppPremiumTwoYears, string inAppPremiumThreeYears, string inAppUltimateForSubscriptionUpgrade)
        {
            this.InAppPremium = inAppPremium ?? "com.quarefen.pdfextra.windows.personal-noconvert.50.28.14trial.yearly";
            this.InAppOneOff = inAppOneOff ?? "com.quarefen.pdfextra.windows.pdf-extra-windows-one-off-2024.99.99.notrial.oneoff";
            this.InAppUltimate = inAppUltimate ?? "com.quarefen.pdfextra.windows.personal-ultimate.149.99.14trial.yearly";
            this.DiscountCode = discountCode ?? "BIGMNEY";
            this.InAppPremiumTwoYears = inAppPremiumTwoYears ?? "com.quarefen.pdfextra.windows.personal-noconvert.50.28.2y.intro.yearly";
            this.InAppPremiumThreeYears = inAppPremiumThreeYears ?? "com.quarefen.pdfextra.windows.personal-noconvert.50.28.3y.intro.yearly";
            this.InAppUltimateForSubscriptionUpgrade = inAppUltimateForSubscriptionUpgrade ?? "com.quarefen.pdfextra.windows.personal-ultimate.83.88.notrial.yearly";
        }

        public string InAppPremium { get; }

        public string InAppPremiumTwoYears { get; }

        public string InAppPremiumThreeYears { get; }

        public string InAppOneOff { get; }

        public string InAppUltimate { get; }

        public string InAppUltimateForSubscriptionUpgrade { get; }

        public string DiscountCode { get; }
    }
}
