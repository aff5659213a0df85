/*
 * Exposes fixed application identity values through IAppInfo; AppName and Sku both return the same
 * string.
 */
using OfficeSuite.BrivoVia;

namespace MiraLor.BrivoVia.AppInfo
{
    public class WpfPdfEditorAppInfo : IAppInfo
    {
        public string AppId { get; } = "YOUR_APP_ID";

        public string AppSecret { get; } = "YOUR_APP_SECRET";

        public string AppName { get; } = "pdf-extra";

        public string Sku { get; } = "pdf-extra";
    }
}
