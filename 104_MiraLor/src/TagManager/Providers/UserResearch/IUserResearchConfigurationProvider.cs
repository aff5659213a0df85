/*
 * User research configuration source with a Changed event for refreshes.
 */
using OfficeSuite.TagManager.UserResearch;

namespace MiraLor.TagManager.Providers.UserResearch;

public interface IUserResearchConfigurationProvider : IChangeable
{
    UserResearchConfiguration GetUserResearchConfig();
}
