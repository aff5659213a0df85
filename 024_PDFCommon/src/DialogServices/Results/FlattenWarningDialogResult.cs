/*
 * Carries the SaveAction from the flatten warning dialog back to its caller.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.DialogServices.Results
{
    public class FlattenWarningDialogResult : IDialogResult
    {
        public FlattenWarningDialogResult(SaveAction saveAction)
        {
            SaveAction = saveAction;
        }

        public SaveAction SaveAction { get; }
    }
}
