/*
 * Same shape as the subscription default list, except that the first identifier is read from
 * PdfEditorOneOffFeatures.CurrentOneOffFeature; the convert identifier is shared.
 */
using System.Collections.Generic;
using MiraLor.WindowsStore.SubscriptionFeaturesProvider;
using MiraLor.AppMode.Purchases;

namespace PDFEditorApp.WindowsStore
{
    internal class PdfEditorOneOffInAppDefaultFeatures : IInAppDefaultFeatures
    {
        public IEnumerable<string> Features { get; } = new[]
        {
            PdfEditorOneOffFeatures.CurrentOneOffFeature,
            "OSP-W-PDF-EXTRA-CONVERT"
        };
    }
}
