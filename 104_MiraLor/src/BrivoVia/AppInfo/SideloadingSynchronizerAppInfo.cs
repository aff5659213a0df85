/*
 * Exposes a fixed app id and secret pair through IAppInfo, read-only.
 */
namespace MiraLor.BrivoVia.AppInfo
{
    public class SideloadingSynchronizerAppInfo : IAppInfo
    {
        public string AppId { get; } = "<sideloading-drive-app-id>";
        public string AppSecret { get; } = "<sideloading-drive-app-secret>";
    }
}
