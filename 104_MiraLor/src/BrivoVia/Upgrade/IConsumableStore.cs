/*
 * Defines the store operations for buying a consumable by id and fetching product data for many
 * in-app ids.
 */
using OfficeSuite.TagManager.AIAssistant;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiraLor.BrivoVia.Upgrade
{
    public interface IConsumableStore
    {
        Task<ConsumablePurchaseResult> BuyConsumable(string consumableId, string clickedBy);

        Task<IEnumerable<ConsumableData>> GetConsumablesData(IEnumerable<string> inAppIds);
    }
}
