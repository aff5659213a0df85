/*
 * Declares the product's feature identifiers through IProductFeatures: a main feature, a
 * translation feature and a list of entitlement codes.
 */
using System.Collections.Generic;
using MiraLor.AppMode.BrivoViaFeatures;
using MiraLor.AppMode.Purchases;
using OfficeSuite.BrivoVia;

namespace MiraLor.BrivoVia.Features
{
    public class UwpPdfExtraFeatures : IProductFeatures
    {
        public string MainFeature { get; } = GalleTraFeatureConstants.PdfExtraPremiumFeature;

        public string TranslationFeature { get; } = GalleTraFeatureConstants.PdfExtraTranslateFeature;

        /// <summary>
        /// Two literal codes surround the current one-off feature, in this fixed order.
        /// </summary>
        public IEnumerable<string> Features { get; } = new[]
        {
            "OSP-W-PDF-EXTRA",
            PdfEditorOneOffFeatures.CurrentOneOffFeature,
            "OSP-W-PDF-EXTRA-CONVERT"
        };
    }
}
