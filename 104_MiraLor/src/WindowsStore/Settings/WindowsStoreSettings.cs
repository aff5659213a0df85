using System;
using System.Collections.Generic;
using System.Linq;
using MiraLor.Settings.UWP;
using Newtonsoft.Json;
using OfficeSuite.Settings;
using QuareFen.BrivoVia.Data;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.WindowsStore.Settings
{
    /// <summary>
    /// The store purchases that <see cref="WindowsStoreConnect"/> caches, kept in the suite's shared
    /// settings (<see cref="IMicrosoftStoreSettings"/>), so every program of the suite reads the same
    /// purchases. The purchases and the occupied ids are stored as JSON. PurchasesRefreshed is raised
    /// when the cached purchases change, also when another program wrote them.
    /// </summary>
    public class WindowsStoreSettings : IWindowsStoreSettings
    {
        private readonly ISettingsRepository repository;
        private EventHandler<DateTime> purchasesRefreshed;
        private IDisposable subscription;

        public WindowsStoreSettings(ISharedSettingsRepository repository)
        {
            this.repository = repository;
        }

        public event EventHandler<DateTime> PurchasesRefreshed
        {
            add
            {
                if (subscription == null)
                {
                    subscription = repository.SubscribeForNotifications<IMicrosoftStoreSettings>(names =>
                    {
                        if (names.Contains(nameof(IMicrosoftStoreSettings.StoredPurchases)) || names.Contains(nameof(IMicrosoftStoreSettings.LastFeaturesRefreshUtc)))
                        {
                            purchasesRefreshed?.Invoke(this, LastFeaturesRefreshUtc);
                        }
                    });
                }

                purchasesRefreshed += value;
            }
            remove => purchasesRefreshed -= value;
        }

        public Dictionary<string, PurchaseInfoModel> StoredPurchases =>
            FromJson<Dictionary<string, PurchaseInfoModel>>(Read().StoredPurchases) ?? new Dictionary<string, PurchaseInfoModel>();

        public DateTime LastFeaturesRefreshUtc => Read().LastFeaturesRefreshUtc;

        public void Save(Dictionary<string, PurchaseInfoModel> purchases, DateTime lastRefreshUtc) =>
            repository.Write(settings =>
            {
                settings.StoredPurchases = JsonConvert.SerializeObject(purchases);
                settings.LastFeaturesRefreshUtc = lastRefreshUtc;
            });

        public void OccupyPurchaseForAccount(string id) =>
            repository.Write(settings => settings.OccupiedPurchasesForAccounts = WithId(settings.OccupiedPurchasesForAccounts, id));

        public void OccupyPurchaseForAnonymous(string id) =>
            repository.Write(settings => settings.OccupiedPurchasesForAnonymous = WithId(settings.OccupiedPurchasesForAnonymous, id));

        public bool IsPurchaseOccupiedForAnonymous(string id) => Ids(Read().OccupiedPurchasesForAnonymous).Contains(id);

        public bool IsPurchaseOccupiedForAccount(string id) => Ids(Read().OccupiedPurchasesForAccounts).Contains(id);

        public void ReleasePurchase(string id) =>
            repository.Write(settings =>
            {
                settings.OccupiedPurchasesForAccounts = WithoutId(settings.OccupiedPurchasesForAccounts, id);
                settings.OccupiedPurchasesForAnonymous = WithoutId(settings.OccupiedPurchasesForAnonymous, id);
            });

        public void Clear() =>
            repository.Write(settings =>
            {
                settings.StoredPurchases = null;
                settings.LastFeaturesRefreshUtc = DateTime.MinValue;
                settings.OccupiedPurchasesForAccounts = null;
                settings.OccupiedPurchasesForAnonymous = null;
            });

        private IMicrosoftStoreSettings Read() => repository.Read<IMicrosoftStoreSettings>();

        private static T FromJson<T>(string json) where T : class =>
            string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<T>(json);

        private static HashSet<string> Ids(string json) => FromJson<HashSet<string>>(json) ?? new HashSet<string>();

        private static string WithId(string json, string id)
        {
            HashSet<string> ids = Ids(json);
            ids.Add(id);
            return JsonConvert.SerializeObject(ids);
        }

        private static string WithoutId(string json, string id) => JsonConvert.SerializeObject(Ids(json).Where(stored => stored != id));
    }
}
