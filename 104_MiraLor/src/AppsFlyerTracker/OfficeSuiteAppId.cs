/*
 * Returns a fixed AppsFlyer application identifier string through IAppsFlyerAppId.
 */
namespace MiraLor.AppsFlyerTracker
{
    public class OfficeSuiteAppId : IAppsFlyerAppId
    {
        public string AppId { get { return "YOUR_APPSFLYER_APP_ID"; } }
    }
}
