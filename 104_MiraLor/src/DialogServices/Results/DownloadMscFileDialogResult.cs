using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    /// <summary>
    /// Result of the download progress dialog: the download's task (set once it has started, so a
    /// caller can await it after a cancel too) and the session it opened.
    /// </summary>
    public class DownloadMscFileDialogResult : IDialogResult
    {
        public Task<UrlRevisionAndSession> DownloadTask { get; set; }

        public UrlRevisionAndSession OpenedSession { get; set; }
    }
}
