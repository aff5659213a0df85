using System.Collections.Generic;
using MiraLor.AppMode.BrivoViaFeatures;

namespace MiraLor.BrivoVia.Features
{
    /// <summary>
    /// The PDF editor's features outside the store, which it asks the account service about: its
    /// premium, the conversions, forms, translation, text recognition and redaction.
    /// </summary>
    public class PdfExtraFeatures : IProductFeatures
    {
        public string MainFeature { get; } = GalleTraFeatureConstants.PdfExtraPremiumFeature;

        public string TranslationFeature { get; } = GalleTraFeatureConstants.PdfExtraTranslateFeature;

        public IEnumerable<string> Features { get; } = new[]
        {
            GalleTraFeatureConstants.PdfExtraPremiumFeature,
            GalleTraFeatureConstants.PdfExtraPdfConvert,
            GalleTraFeatureConstants.PdfExtraConvertDocumentsToPdf,
            GalleTraFeatureConstants.PdfExtraConvertPaidEngines,
            GalleTraFeatureConstants.PdfExtraEditForms,
            GalleTraFeatureConstants.PdfExtraTranslateFeature,
            GalleTraFeatureConstants.PdfExtraOCRFeature,
            GalleTraFeatureConstants.PdfExtraRedactFeature
        };
    }
}
