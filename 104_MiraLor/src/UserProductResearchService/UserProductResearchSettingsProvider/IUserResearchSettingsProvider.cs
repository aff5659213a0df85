/*
 * Public counterpart of the internal user research settings: launches and handled version.
 */
namespace MiraLor.UserProductResearchService.UserProductResearchSettingsProvider
{
    public interface IUserResearchSettingsProvider
    {
        int ProductLaunches { get; set; }
        int HandledResearchVersion { get; set; }
    }
}
