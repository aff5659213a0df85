/*
 * Auto-save configuration source that also carries the IChangeable event, so callers can read the
 * configuration again.
 */
using OfficeSuite.TagManager.Collaboration;

namespace MiraLor.TagManager.Providers.Collaboration;

public interface IAutoSaveConfigurationProvider : IChangeable
{
    AutoSaveConfiguration GetAutoSaveConfig();
}
