using System;
using QuareFen.Windows.Threading;

namespace MiraLor.Controls.Dialogs.Consumables
{
    public static class ConsumableIdExtensions
    {
        /// <summary>
        /// Maps a consumable id to the event type broadcast to other processes; only "torlatix" and
        /// "text_ai" are known.
        /// </summary>
        public static long ToCrossProcessEventType(this ConsumableID consumableId)
        {
            switch (consumableId.BrivoViaId)
            {
                case "torlatix":
                    return OfficeSuite.InterProcessCommunication.CrossProcessEventTypes.TorlatixConsumableUpdate;
                case "text_ai":
                    return OfficeSuite.InterProcessCommunication.CrossProcessEventTypes.TextAIConsumableUpdate;
                default:
                    throw new ArgumentException("Unknown consumable id.");
            }
        }
    }
}
