/*
 * Supplies two fixed in-app feature identifiers through IInAppDefaultFeatures; the array is
 * created once per instance.
 */
using System.Collections.Generic;
using MiraLor.WindowsStore.SubscriptionFeaturesProvider;

namespace PDFEditorApp.WindowsStore
{
    internal class PdfEditorInAppDefaultFeatures : IInAppDefaultFeatures
    {
        public IEnumerable<string> Features { get; } = new[]
        {
            "OSP-W-PDF-EXTRA",
            "OSP-W-PDF-EXTRA-CONVERT"
        };
    }
}
