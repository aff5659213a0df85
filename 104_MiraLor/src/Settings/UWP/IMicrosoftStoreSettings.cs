/*
 * Persisted Microsoft Store state: the UTC time of the last features refresh, plus the occupied
 * purchases for anonymous users, the occupied purchases for accounts, and the stored purchases,
 * each kept as a string.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings.UWP;

[GenerateSettingsRepositoryExtensionMethods(nameof(IMicrosoftStoreSettings))]
public interface IMicrosoftStoreSettings : ISettings
{
    DateTime LastFeaturesRefreshUtc { get; set; }

    string OccupiedPurchasesForAnonymous { get; set; }

    string OccupiedPurchasesForAccounts { get; set; }

    string StoredPurchases { get; set; }

}
