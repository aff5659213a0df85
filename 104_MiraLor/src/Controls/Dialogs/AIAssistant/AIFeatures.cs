/*
 * Builds the AI feature entries for the consumables view; the enhanced-writing entry's description
 * is formatted from the token count, while the paraphrasing entry uses fixed localized text.
 */
using MiraLor.Controls.Consumables;
using MiraLor.Controls.Dialogs.Consumables;
using OfficeSuite.Localization;
using System.Collections.Generic;
using System.Globalization;

namespace MiraLor.Controls.Dialogs.AIAssistant
{
    public class AIFeatures : IConsumableFeatures
    {
        public IEnumerable<ConsumableFeature> Get(long tokens)
        {
            // The converter is called directly with null target type and parameter; the "as
            // string" cast leaves costDescription null if the result is not a string.
            string costDescription = new AITokensToSpecificFormatConverter()
            {
                Key = "AIFeatureEnhancedWritingDescription"
            }.Convert(tokens, null, null, CultureInfo.InvariantCulture) as string;

            var features = new List<ConsumableFeature>
            {
                new ("Tokens_Success", LocalizersRegistry.Localize("AIFeatureEnhancedWriting"), costDescription),
                new ("Paraphrising", LocalizersRegistry.Localize("AIFeatureParaphrasing"), LocalizersRegistry.Localize("AIFeatureParaphrasingDescription")),
            };

            return features;
        }
    }
}
