/*
 * Contract returning the startup login configuration.
 */
using OfficeSuite.TagManager.StartupLogin;

namespace MiraLor.TagManager.Providers.StartupLogin;

public interface IStartupLoginConfigurationProvider
{
    StartupLoginConfiguration GetStartupLoginConfig();
}
