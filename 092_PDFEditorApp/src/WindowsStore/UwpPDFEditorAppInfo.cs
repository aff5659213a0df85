/*
 * Supplies the app id and secret read through IAppInfo for the subscription edition.
 */
using MiraLor.BrivoVia.AppInfo;

namespace PDFEditorApp.WindowsStore
{
    internal class UwpPdfEditorAppInfo : IAppInfo
    {
        public string AppId { get; } = "YOUR_APP_ID";

        public string AppSecret { get; } = "YOUR_APP_SECRET";
    }
}
