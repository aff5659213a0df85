/*
 * Screen names passed into GA4 user flow data for the consumable purchase flows.
 */
namespace MiraLor.Controls.Dialogs.Consumables
{
    public class ConsumablesScreenNames
    {
        public const string AI = "AI Consumables";
        public const string Torlatix = "Torlatix Consumables";
    }
}
