/*
 * Decides whether a PDF feature is locked under the current application mode: convert features
 * check one of two convert flags, "Translate" checks translation support, and every other feature
 * falls back to the base FeatureLocker rule.
 */
using MiraLor.AppMode;
using MiraLor.LockedFeatures;

namespace PDFCommon.LockedFeatures
{
    public class PdfFeatureLocker : FeatureLocker
    {
        public PdfFeatureLocker(ApplicationMode appMode) : base(appMode)
        {
        }

        public override bool ShouldLock(string feature)
        {
            if (PdfPremiumFeaturesExtensions.IsConvert(feature))
            {
                // Converts that need no paid engine check only the basic convert flag; all other
                // converts need paid-engine support.
                if(PdfPremiumFeaturesExtensions.IsConvertWithoutPaidEngines(feature))
                    return !appMode.IsPdfConvertSupported;
                return  !appMode.IsPaidEnginesPdfConvertSupported;
            }

            if (feature == "Translate")
            {
                return !appMode.IsTranslationSupported;
            }

            return base.ShouldLock(feature);
        }
    }
}
