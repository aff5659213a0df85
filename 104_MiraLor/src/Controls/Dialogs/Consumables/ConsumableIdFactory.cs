/*
 * Creates the two consumable ids, text AI and torlatix, whose BrivoVia ids are the ones
 * ToCrossProcessEventType recognizes.
 */
namespace MiraLor.Controls.Dialogs.Consumables
{
    public static class ConsumableIdFactory
    {
        public static ConsumableID GetAIConsumableId()
        {
            return new ConsumableID("text_ai", "AI Consumables");
        }

        public static ConsumableID GetTorlatixConsumableId()
        {
            return new ConsumableID("torlatix", "Torlatix Consumables");
        }
    }
}
