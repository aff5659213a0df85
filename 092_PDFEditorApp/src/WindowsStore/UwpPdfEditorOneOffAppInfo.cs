/*
 * App id and secret for the one-off edition, read through IAppInfo.
 */
using MiraLor.BrivoVia.AppInfo;

namespace PDFEditorApp.WindowsStore
{
    public class UwpPdfEditorOneOffAppInfo : IAppInfo
    {
        public string AppId => "YOUR_ONEOFF_APP_ID";

        public string AppSecret { get; } = "YOUR_APP_SECRET";
    }
}
