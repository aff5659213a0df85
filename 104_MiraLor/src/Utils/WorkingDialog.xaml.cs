using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Utils
{
    /// <summary>
    /// Shows that a long task runs: its view model's StateDescription above an indeterminate bar, and
    /// a Cancel button for its CancelCommand. The caller closes it when the task ends.
    /// </summary>
    public partial class WorkingDialog : TileWindow, IDialogWindow
    {
        public WorkingDialog()
        {
            InitializeComponent();
        }
    }
}
