/*
 * Picks a display title for a consumable plan from its description key. Three known keys map to
 * localized pack titles, and a null, empty or unrecognized description keeps the fixed English
 * fallback.
 */
using MiraLor.WebServices;
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs.Consumables
{
    public static class AdditionalInfoExtensions
    {
        public static string GetConsumableTitle(this AdditionalInfo additionalInfo)
        {
            // Returned when no case matches; unlike the three titles, this text is never passed
            // through the localizer.
            string title = "Consumable Pack";

            if (!string.IsNullOrEmpty(additionalInfo.Description))
            {
                switch (additionalInfo.Description)
                {
                    case "consumable_pack_desc_ai_starter":
                        title = LocalizersRegistry.Localize("StarterPackTitle");
                        break;

                    case "consumable_pack_desc_ai_expert":
                        title = LocalizersRegistry.Localize("ExpertPackTitle");
                        break;

                    case "consumable_pack_desc_conversion":
                        title = LocalizersRegistry.Localize("ConvertPackTitle");
                        break;
                }
            }

            return title;
        }
    }
}
