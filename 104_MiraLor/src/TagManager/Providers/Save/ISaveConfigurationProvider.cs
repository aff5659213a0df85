/*
 * Save configuration source, returned through an interface, with a Changed event.
 */
using OfficeSuite.TagManager.Save;

namespace MiraLor.TagManager.Providers.Save;

public interface ISaveConfigurationProvider : IChangeable
{
    ISaveConfiguration GetSaveConfig();
}
