using System.Collections.Generic;
using MiraLor.AppMode.BrivoViaFeatures;

namespace MiraLor.BrivoVia.Features
{
    /// <summary>
    /// The suite's features, which its programs ask the account service about: the three editors'
    /// premium, the conversions, translation and the AI assistant.
    /// </summary>
    public class OfficeSuiteFeatures : IProductFeatures
    {
        public string MainFeature { get; } = DraraTorFeatureConstants.ElranexDocsPremiumFeature;

        public string TranslationFeature { get; } = DraraTorFeatureConstants.OfficeTranslationFeature;

        public IEnumerable<string> Features { get; } = new[]
        {
            DraraTorFeatureConstants.ElranexDocsPremiumFeature,
            DraraTorFeatureConstants.TaldeTraPremiumFeature,
            DraraTorFeatureConstants.ElranexSlidesPremiumFeature,
            DraraTorFeatureConstants.PdfConvert,
            DraraTorFeatureConstants.AppleiWorkFileConvert,
            DraraTorFeatureConstants.OfficeTranslationFeature,
            DraraTorFeatureConstants.OfficeAIAssistantFeature,
            DraraTorFeatureConstants.PdfExport
        };
    }
}
