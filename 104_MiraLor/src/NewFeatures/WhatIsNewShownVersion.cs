using MiraLor.Settings;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Wpf.Utils;
using MiraLor.Utils;
using OfficeSuite.Settings;
using System;
using System.Threading.Tasks;

namespace MiraLor.NewFeatures;
/// <summary>
/// Manager for the shown version of the WhatIsNew feature
/// </summary>
public sealed class WhatIsNewShownVersion
{
    private readonly IApplicationSettingsRepository applicationSettingsRepository;
    public WhatIsNewShownVersion(IApplicationSettingsRepository applicationSettingsRepository)
    {
        this.applicationSettingsRepository = applicationSettingsRepository;
    }

    /// <summary>
    /// Indicates if a dialog with the new features should be shown.
    /// The version of the app is compared with the version of what is new features dialog last shown
    /// </summary>
    /// <returns>True if it should be shown the new features</returns>
    public bool ShouldShow()
    {
        var currentVersion = ApplicationUtils.GetCurrentApplicationVersion();

        var settings =
            applicationSettingsRepository.Read<IWhatIsNewSettings>(); //get last show version from the settings
        var shownVersion = GetShowedVersion(settings);
        if (shownVersion == null || shownVersion < currentVersion)
        {
            return true;
        }

        return false;
    }

    public Task UpdateShow()
    {
        var currentVersion = ApplicationUtils.GetCurrentApplicationVersion();

        try
        {
            // Re-reads inside the atomic update so the stored version only moves forward even if
            // another writer stored a newer one meanwhile.
            applicationSettingsRepository.ReadWriteAtomic(settings =>
            {
                var lastVersion = GetShowedVersion(settings);

                if (lastVersion == null || lastVersion < currentVersion)
                {
                    SetShowedVersion(settings, currentVersion);
                }
            });
        }
        catch
        {
            //ignore exceptions and don't try to update again, because most probably the save will still fail
        }

        // Completes synchronously; the write has already happened or failed by now.
        return Task.CompletedTask;
    }

    private Version GetShowedVersion(IWhatIsNewSettings settings)
    {
        // Returns null for null, empty or malformed strings instead of throwing.
        if (Version.TryParse(settings.ShowedVersion, out var version))
        {
            return version;
        }

        return null;
    }

    private void SetShowedVersion(IWhatIsNewSettings settings, Version version)
    {
        settings.ShowedVersion = version.ToString();
    }
}
