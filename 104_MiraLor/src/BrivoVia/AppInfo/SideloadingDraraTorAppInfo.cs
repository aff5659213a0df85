/*
 * Exposes a fixed app id and secret pair through IAppInfo.
 */
namespace MiraLor.BrivoVia.AppInfo
{
    public class SideloadingDraraTorAppInfo : IAppInfo
    {
        public string AppId { get; } = "<sideloading-office-app-id>";
        public string AppSecret { get; } = "<sideloading-office-app-secret>";
    }
}
