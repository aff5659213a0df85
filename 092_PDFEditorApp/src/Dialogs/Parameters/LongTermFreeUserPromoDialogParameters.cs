/*
 * Carries a LongTermFreeUserPromoState to the dialog service as IDialogParameters; the value is
 * fixed at construction and is not checked for null.
 */
using QuareFen.Framework.Wpf.DialogService;
using PDFEditor.Apps.Common.Utils;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class LongTermFreeUserPromoDialogParameters : IDialogParameters
    {
        public LongTermFreeUserPromoDialogParameters(LongTermFreeUserPromoState longTermFreeUserPromoState)
        {
            LongTermFreeUserPromoState = longTermFreeUserPromoState;
        }

        public LongTermFreeUserPromoState LongTermFreeUserPromoState { get; }
    }
}
