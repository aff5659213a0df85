/*
 * Lists feature codes through IProductRelevantFeatures. Features holds the full set, including the
 * one-off premium code read from OneOffPremiumFeatures, and MainFeatures holds the core codes.
 */
using System.Collections.Generic;
using MiraLor.AppMode.Purchases;

namespace MiraLor.BrivoVia.Features
{
    public class DraraTorRelevantFeatures : IProductRelevantFeatures
    {
        public IEnumerable<string> Features { get; } = new[]
        {
            "OSP-W-DOCS",
            "OSP-W-SHEETS",
            "OSP-W-SLIDES",
            OneOffPremiumFeatures.CurrentOneOffFeature,
            "OSP-W-IWORK-CONVERT",
            "OSP-W-PDF-CONVERT",
            "OSP-W-TRANSL",
            "OSP-W-AI-Assistant",
            "OSP-W-CONVERT-TO-PDF"
        };

        /// <summary>
        /// A subset of Features: each of these three codes also opens that list.
        /// </summary>
        public IEnumerable<string> MainFeatures { get; } = new[]
        {
            "OSP-W-DOCS",
            "OSP-W-SHEETS",
            "OSP-W-SLIDES"
        };
    }
}
