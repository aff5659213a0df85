using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.BrivoVia.Data;

namespace MiraLor.AppMode.Purchases
{
    /// <summary>
    /// Joins the purchases that reach the application (account, store) into one. A premium purchase wins
    /// over the others; features granted by any purchase are kept.
    /// </summary>
    public class PurchaseConsolidator
    {
        private readonly IPurchaseVerifier purchaseVerifier;

        public PurchaseConsolidator(IPurchaseVerifier purchaseVerifier)
        {
            this.purchaseVerifier = purchaseVerifier;
        }

        public IPurchaseInfo Consolidate(params IPurchaseInfo[] purchases)
        {
            List<IPurchaseInfo> present = purchases.Where(purchase => purchase != null).ToList();
            if (present.Count <= 1)
                return present.FirstOrDefault() ?? new PurchaseInfoModel();

            IPurchaseInfo main = present.FirstOrDefault(purchaseVerifier.IsPremium) ?? present[0];
            var result = new PurchaseInfoModel
            {
                Status = main.Status,
                PlanName = main.PlanName,
                Expires = main.Expires,
                StorageSize = present.Max(purchase => purchase.StorageSize),
                ExpiringSubscriptions = present.SelectMany(purchase => purchase.ExpiringSubscriptions).ToArray(),
                ExpiredSubscriptions = present.SelectMany(purchase => purchase.ExpiredSubscriptions).ToArray(),
                SubscriptionsWithFullSlots = present.SelectMany(purchase => purchase.SubscriptionsWithFullSlots).ToArray(),
            };

            foreach (IPurchaseInfo purchase in present)
            {
                Merge(result.Features, purchase.Features);
                Merge(result.Available, purchase.Available);
            }

            return result;
        }

        private static void Merge(Dictionary<string, string> target, IReadOnlyDictionary<string, string> source)
        {
            foreach (KeyValuePair<string, string> feature in source)
            {
                if (!target.TryGetValue(feature.Key, out string value) || value != OfficeSuite.BrivoVia.Data.FeaturesResultStatuses.Yes)
                    target[feature.Key] = feature.Value;
            }
        }
    }
}
