/*
 * Persisted user research counters: the number of product launches and the research version
 * already handled.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.UserProductResearchService.UserProductResearchSettingsProvider
{
    [GenerateSettingsRepositoryExtensionMethods("UserResearch")]
    internal interface IUserResearchSettings : ISettings
    {
        int ProductLaunches { get; set; }
        int HandledResearchVersion { get; set; }
    }
}
