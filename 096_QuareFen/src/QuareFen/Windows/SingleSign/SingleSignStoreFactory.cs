/*
 * Chooses the sign-in store. When PublisherFilePaths gives no file path, it returns an inert
 * fallback; otherwise it returns a file-backed SingleSignStore wrapped in the decorator that
 * tracks the server-error flag.
 */
using Quarefen.PublisherStorage.Settings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;

namespace QuareFen.Windows.SingleSign;

public static class SingleSignStoreFactory
{
    public static IObservableSingleSignStore Create(IPublisherSettingsStore publisherSettingsStore, ILogger logger, ITelemetry telemetry)
    {
        if (!PublisherFilePaths.TryGetSingleSignOnSettingFile(out var singleSignFilePath))
            return new SingleSignStoreFallbackDecorator();

        return new SingleSignStoreDecorator(new SingleSignStore(singleSignFilePath, logger, telemetry), publisherSettingsStore);
    }
}
