/*
 * Maps a shared settings record to a BrivoViaConfigurationData snapshot and writes edits back.
 * Reads go through ReadConfiguration, which turns the stored JSON text into cached data.
 * ReadWriteAtomic gives the caller the same kind of snapshot inside the repository's atomic
 * read-write. It copies the premium-expired flag and the re-serialized data back only when the
 * caller returns true. The constructor subscribes to settings notifications, and DataChanged is
 * raised only when the changed property names include Data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Serialization;
using OfficeSuite.BrivoVia.Data;
using MiraLor.Serialization;
using OfficeSuite.Settings;

namespace MiraLor.BrivoVia;

internal class BrivoViaConfiguration
{
    private readonly ISharedSettingsRepository officeSuiteSettingsRepository;

    public BrivoViaConfiguration(ISharedSettingsRepository officeSuiteSettingsRepository)
    {
        this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
        // The callback receives the names of the settings properties that changed.
        officeSuiteSettingsRepository.SubscribeForNotifications<IBrivoViaSettings>(brivoViaSettings =>
        {
            OnBrivoViaSettingsChanged(brivoViaSettings);
        });
    }

    /// <summary>
    /// Each get reads the settings and builds a new snapshot, so changing the returned object does
    /// not change stored settings; edits go through ReadWriteAtomic.
    /// </summary>
    public BrivoViaConfigurationData Data
    {
        get
        {
            IBrivoViaSettings brivoViaSettings = officeSuiteSettingsRepository.Read<IBrivoViaSettings>();
            return ReadConfiguration(brivoViaSettings);
        }
    }

    public event EventHandler<EventArgs>? DataChanged;

    public void ReadWriteAtomic(Func<BrivoViaConfigurationData, bool> action)
    {
        officeSuiteSettingsRepository.ReadWriteAtomic(brivoViaSettings =>
        {
            BrivoViaConfigurationData consentData = ReadConfiguration(brivoViaSettings);
            // The action edits consentData in place and returns true to commit; returning false
            // leaves the settings untouched.
            if (action(consentData))
            {
                brivoViaSettings.IsPremiumExpired = consentData.IsPremiumExpired;

                var dataAsJson = consentData.Data.SerializeToJson(JsonSourceGenerationContext.Default.BrivoViaCachedData2);
                if (!string.IsNullOrEmpty(dataAsJson))
                {
                    // For strings the structural comparer falls back to ordinary equality, so JSON
                    // text identical to the stored value is not reassigned.
                    if (!StructuralComparisons.StructuralEqualityComparer.Equals(brivoViaSettings.Data, dataAsJson))
                    {
                        brivoViaSettings.Data = dataAsJson;
                    }
                }
                else
                {
                    // A null or empty serialization is written as it is, with no comparison.
                    brivoViaSettings.Data = dataAsJson;
                }
            }
        });
    }

    private BrivoViaConfigurationData ReadConfiguration(IBrivoViaSettings brivoViaSettings)
    {
        BrivoViaConfigurationData consentData = new()
        {
            IsPremiumExpired = brivoViaSettings.IsPremiumExpired,
        };

        BrivoViaCachedData2 dataRead;
        // Null or empty stored text yields a default cached-data object without calling the
        // deserializer.
        if (string.IsNullOrEmpty(brivoViaSettings.Data))
        {
            dataRead = new BrivoViaCachedData2();
        }
        else
        {
            dataRead = brivoViaSettings.Data.DeserializeFromJson(JsonSourceGenerationContext.Default.BrivoViaCachedData2);
        }
        
        consentData.Data = dataRead;

        return consentData;
    }

    void OnBrivoViaSettingsChanged(IEnumerable<string> propertiesChanged)
    {
        if (propertiesChanged.Any(p => p == nameof(IBrivoViaSettings.Data)))
        {
            // Volatile.Read takes one snapshot of the handler list, so a concurrent unsubscribe
            // cannot null it between the check and the call.
            Volatile.Read(in DataChanged)?.Invoke(this, EventArgs.Empty);
        }
    }
}
