/*
 * Supplies a win-back configuration provider that never reports settings; every call returns null
 * instead of a configuration.
 */
using OfficeSuite.TagManager.WinBack;

namespace MiraLor.TagManager.Providers.WinBack
{
    /// <summary>
    /// Returns <see langword="null"/>.
    /// </summary>
    public class NullWinBackConfigurationProvider : IWinBackConfigurationProvider
    {
        public WinBackConfiguration? GetWinBackConfig()
        {
            return null;
        }
    }
}
