/*
 * Abstracts where the AppsFlyer application identifier comes from for its users.
 */
namespace MiraLor.AppsFlyerTracker
{
    public interface IAppsFlyerAppId
    {
        string AppId { get; }
    }
}
