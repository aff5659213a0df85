/*
 * View mode configuration source with a Changed event for refreshes.
 */
using OfficeSuite.TagManager.ViewMode;

namespace MiraLor.TagManager.Providers.ViewMode;

public interface IViewModeConfigurationProvider : IChangeable
{
    IViewModeConfiguration GetViewModeConfig();
}
