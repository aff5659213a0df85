using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    /// <summary>
    /// Result of the quick-save dialog: whether the document was saved to the drive.
    /// </summary>
    public class QuickSaveResult : IDialogResult
    {
        public QuickSaveResult(bool success)
        {
            Success = success;
        }

        public bool Success { get; }
    }
}
