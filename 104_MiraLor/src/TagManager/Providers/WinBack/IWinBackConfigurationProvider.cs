/*
 * Gives the win-back configuration to callers on request.
 */
using OfficeSuite.TagManager.WinBack;

namespace MiraLor.TagManager.Providers.WinBack;

public interface IWinBackConfigurationProvider
{
    WinBackConfiguration GetWinBackConfig();
}
