using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    /// <summary>
    /// Result of the share dialog when the user picked one of the ways to send the document.
    /// </summary>
    public class SharedDriveFileResult : IDialogResult
    {
        public SharedDriveFileResult(ShareDocument shareType)
        {
            ShareType = shareType;
        }

        public ShareDocument ShareType { get; }
    }
}
