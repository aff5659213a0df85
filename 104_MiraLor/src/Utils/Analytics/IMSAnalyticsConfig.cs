/*
 * Supplies analytics settings: an enabled flag, an account identifier and an application name.
 */
namespace MiraLor.Utils.Analytics
{
    public interface IMSAnalyticsConfig
    {
        bool AreAnalyticsEnabled { get; }

        string AccountId { get; }

        string ApplicationName { get; }
    }
}
