using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;

namespace MiraLor.WindowsStore
{
    /// <summary>
    /// The consumable packs (AI tokens, conversion credits) as the Microsoft Store sells them: their
    /// titles and prices come from the store, and a pack is bought through the store's purchase.
    /// </summary>
    public class MicrosoftStoreConsumableStore : IConsumableStore
    {
        private readonly IMicrosoftStore store;
        private readonly UwpUpgrader upgrader;

        public MicrosoftStoreConsumableStore(IMicrosoftStore store, UwpUpgrader upgrader)
        {
            this.store = store;
            this.upgrader = upgrader;
        }

        public Task<ConsumablePurchaseResult> BuyConsumable(string consumableId, string clickedBy)
        {
            return upgrader.BuyConsumable(clickedBy, consumableId);
        }

        /// <summary>
        /// Only the packs that the store reports as sellable are listed, with the price it charges.
        /// </summary>
        public async Task<IEnumerable<ConsumableData>> GetConsumablesData(IEnumerable<string> inAppIds)
        {
            IEnumerable<Windows.Services.Store.StoreProduct> products = await store.GetSellableConsumablesAsync(inAppIds);

            return products
                .Select(product => new ConsumableData(product.InAppOfferToken, product.Title, product.GetPaidPrice().FormattedPrice))
                .ToList();
        }
    }
}
