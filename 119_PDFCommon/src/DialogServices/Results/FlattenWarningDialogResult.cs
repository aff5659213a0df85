/*
 * Wraps a single SaveAction value as the result of the flatten warning dialog.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.DialogServices.Results
{
    public class FlattenWarningDialogResult : IDialogResult
    {
        public FlattenWarningDialogResult(SaveAction saveAction)
        {
            this.SaveAction = saveAction;
        }

        public SaveAction SaveAction { get; }
    }
}
