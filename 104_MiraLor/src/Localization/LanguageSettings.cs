/*
 * Adapts the shared settings repository to ILanguageSettings: the language details are read lazily
 * from it and written straight back on set, and a null repository is rejected at construction.
 */
using QuareFen.Configuration.LocalStorageSettings;
using OfficeSuite.Settings;

namespace MiraLor.Localization;

public class LanguageSettings : ILanguageSettings
{
    private readonly ISharedSettingsRepository settingsRepository;

    public LanguageSettings(ISharedSettingsRepository settingsRepository)
    {
        if (settingsRepository is null)
            throw new ArgumentNullException(nameof(settingsRepository));

        this.settingsRepository = settingsRepository;
    }

    public IUILanguageDetails LanguageDetails
    {
        get => settingsRepository.Read<IUILanguageDetails>(DataLoadingMode.Lazy);
        set => settingsRepository.Write(value);
    }
}
