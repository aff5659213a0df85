/*
 * Declares the five persisted win-back values; IWinBackSettingsExtensions stores each under a key
 * of the same name in the category named after this interface.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    /// <summary>
    /// Legacy Trial Win-Back notification state.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("IWinBackSettings")]
    public partial interface IWinBackSettings : ISettings
    {
        int DisplayDay { get; set; }
        int DisplayCountPerDay { get; set; }
        long ExpirationTime { get; set; }
        bool ShouldApplyRules { get; set; }
        string Period { get; set; }
    }
}
