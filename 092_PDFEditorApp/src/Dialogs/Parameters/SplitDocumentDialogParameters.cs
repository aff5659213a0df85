/*
 * Internal holder for what triggered the split dialog; a null value is accepted and kept.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Parameters
{
    internal class SplitDocumentDialogParameters : IDialogParameters
    {
        public SplitDocumentDialogParameters(string triggeredBy)
        {
            TriggeredBy = triggeredBy;
        }

        public string TriggeredBy { get; }
    }
}
