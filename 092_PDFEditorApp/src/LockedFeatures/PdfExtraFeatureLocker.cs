/*
 * Decides whether a feature is locked from the application mode. Four features each map to one
 * mode capability and are locked when it is false; text recognition unlocks only in ultimate mode.
 */
namespace PDFEditorApp.LockedFeatures
{
    using MiraLor.AppMode;

    public class PdfExtraFeatureLocker : PDFCommon.LockedFeatures.PdfFeatureLocker
    {
        /// <summary>
        /// The base class keeps appMode; ShouldLock reads it as this.appMode.
        /// </summary>
        public PdfExtraFeatureLocker(ApplicationMode appMode)
            : base(appMode)
        {
        }

        public override bool ShouldLock(string featureId)
        {
            switch (featureId)
            {
                case PDFCommon.LockedFeatures.Feature.ConvertDocumentsToPdf:
                    return !this.appMode.IsConvertDocumentsToPdfSupported;
                case PDFCommon.LockedFeatures.Feature.Forms:
                    return !this.appMode.IsEditFormsPdfSupported;
                case PDFCommon.LockedFeatures.Feature.ExportToImage:
                    return !this.appMode.IsPdfConvertSupported;
                case PDFCommon.LockedFeatures.Feature.RecognizeText:
                    return !this.appMode.IsUltimate;
                default:
                    // Every other identifier, null included, defers to the base locker.
                    return base.ShouldLock(featureId);
            }
        }
    }
}
