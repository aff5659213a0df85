/*
 * Persisted recent document positions held in one string, plus an optional flag for whether recent
 * positions are supported.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("Settings.IDocumentPositionsSettings")]
    public interface IDocumentPositionsSettings : ISettings
    {
        string RecentDocumentPositions { set; get; }
        bool? SupportRecentDocPositions { set; get; }
    }
}
