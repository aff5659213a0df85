/*
 * Holds the PDF editor's one-off licence feature identifiers: one current identifier, with older
 * ones kept in a read-only list.
 */
using System.Collections.Generic;

namespace MiraLor.AppMode.Purchases
{
    public static class PdfEditorOneOffFeatures
    {
        static string oneOff2019 = "OSP-W-PDF-EXTRA-2019";
        static string oneOff2021 = "OSP-W-PDF-EXTRA-2021";
        public static string CurrentOneOffFeature => oneOff2021;

        public static IReadOnlyList<string> PreviousOneOffFeatures { get; } =
            new List<string> { oneOff2019 };
    }
}
