/*
 * Locks the four PDF export features exactly when the application mode reports no PDF conversion
 * support; every other feature id falls through to the base locker's decision.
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

        public override bool ShouldLock(string featureId)
        {
            // The ids are matched exactly and case-sensitively, as PdfLockedFeatures registers
            // them.
            if (featureId == "Export To Word" ||
                featureId == "Export to PowerPoint" ||
                featureId == "Export To Excel" ||
                featureId == "Export To ePub")
            {
                return !this.appMode.IsPdfConvertSupported;
            }

            return base.ShouldLock(featureId);
        }
    }
}
