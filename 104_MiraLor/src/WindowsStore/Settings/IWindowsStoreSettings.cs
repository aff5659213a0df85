/*
 * Declares a keyed collection of purchase records with a UTC last-refresh time, a Save call that
 * takes both, and an event carrying a DateTime. It also declares per-id calls to occupy a purchase
 * for an account or for anonymous use, check either state, release the purchase, and clear
 * everything.
 */
using System;
using System.Collections.Generic;
using QuareFen.BrivoVia.Data;

namespace MiraLor.WindowsStore.Settings
{
    public interface IWindowsStoreSettings
    {
        event EventHandler<DateTime> PurchasesRefreshed;

        Dictionary<string, PurchaseInfoModel> StoredPurchases { get; }

        DateTime LastFeaturesRefreshUtc { get; }

        void Save(Dictionary<string, PurchaseInfoModel> purchases, DateTime lastRefreshUtc);

        void OccupyPurchaseForAccount(string id);

        void OccupyPurchaseForAnonymous(string id);

        bool IsPurchaseOccupiedForAnonymous(string id);

        bool IsPurchaseOccupiedForAccount(string id);

        void ReleasePurchase(string id);

        void Clear();
    }
}
