/*
 * Store settings with change notification: last feature refresh time in UTC, purchase id lists for
 * anonymous and account users, and stored purchase records.
 */
using QuareFen.Configuration;
using System;
using System.ComponentModel;

namespace MiraLor.Settings.UWP
{
    public interface IOldMicrosoftStoreSettings : INotifyPropertyChanged
    {
        DateTime LastFeaturesRefreshUtc { get; set; }

        IItemCollection<string> OccupiedPurchasesForAnonymous { get; }

        IItemCollection<string> OccupiedPurchasesForAccounts { get; }

        IItemCollection<IPurchaseInfoSettings> StoredPurchases { get; }
    }
}
