/*
 * Exposes a fixed app id and secret pair through IAppInfo.
 */
namespace MiraLor.BrivoVia.AppInfo
{
    public class MicrosoftStoreDraraTorAppInfo : IAppInfo
    {
        public string AppId { get; } = "<store-office-app-id>";
        public string AppSecret { get; } = "<store-office-app-secret>";
    }
}
