using MiraLor.BrivoVia.AppInfo;

namespace QuareFen.Constants.AppInfo
{
    /// <summary>
    /// One app's credentials at the account service (its id and secret), taken from the app's IAppInfo.
    /// </summary>
    public class BrivoViaAppInfo : IAppInfo
    {
        public BrivoViaAppInfo(IAppInfo appInfo)
        {
            AppId = appInfo.AppId;
            AppSecret = appInfo.AppSecret;
        }

        public string AppId { get; }

        public string AppSecret { get; }
    }

    public static class BrivoViaAppInfoConstants
    {
        public static BrivoViaAppInfo SideloadingSynchronizer { get; } = new BrivoViaAppInfo(new SideloadingSynchronizerAppInfo());

        public static BrivoViaAppInfo SideloadingDraraTor { get; } = new BrivoViaAppInfo(new SideloadingDraraTorAppInfo());

        public static BrivoViaAppInfo MicrosoftStoreDraraTor { get; } = new BrivoViaAppInfo(new MicrosoftStoreDraraTorAppInfo());
    }
}
