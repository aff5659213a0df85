/*
 * Holds the three store product ids for the UWP build, each falling back to a built-in id when
 * null. The first constructor parameter, personalInApp, fills PremiumInApp, and the arguments come
 * in the order premium, ultimate, one-off.
 */
namespace PDFEditorApp.TagManager.Configurations
{
    public class UwpInAppsConfiguration
    {
        public UwpInAppsConfiguration(string personalInApp, string ultimateInApp, string oneOffInApp)
        {
            this.PremiumInApp = personalInApp ?? "com.quarefen.pdfextra.uwp.personal-noconvert.47.88.yearly";
            this.UltimateInApp = ultimateInApp ?? "com.quarefen.pdfextra.uwp.2023.personal-ultimate.79.99.7trial.yearly";
            this.OneOffInApp = oneOffInApp ?? "com.quarefen.pdfextra.uwp.pdf-extra-windows-one-off-2024.99.99.notrial.oneoff";
        }

        public string PremiumInApp { get; }

        public string OneOffInApp { get; }

        public string UltimateInApp { get; }
    }
}
