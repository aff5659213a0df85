/*
 * Supplies the feature rows shown on the Torlatix purchase success step.
 */
using System.Collections.Generic;
using MiraLor.Controls.Consumables;
using MiraLor.Controls.Dialogs.Consumables;
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs.TorlatixConsumables
{
    public class TorlatixFeatures : IConsumableFeatures
    {
        /// <summary>
        /// The token count is ignored. Each call builds a new list of the same two rows, each with
        /// a fixed key and a localized title and subtitle.
        /// </summary>
        public IEnumerable<ConsumableFeature> Get(long tokens)
        {
            return new List<ConsumableFeature>()
            {
                new ConsumableFeature(
                    "High-Speed",
                    LocalizersRegistry.Localize("TorlatixFeature1Title"),
                    LocalizersRegistry.Localize("TorlatixFeature1Subtitle")),
                new ConsumableFeature("Conversions",
                    LocalizersRegistry.Localize("TorlatixFeature2Title"),
                    LocalizersRegistry.Localize("TorlatixFeature2Subtitle")),
            };
        }
    }
}
