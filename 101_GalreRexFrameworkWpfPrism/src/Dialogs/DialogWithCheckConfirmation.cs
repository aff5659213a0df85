/*
 * Notification for a checkbox dialog, carrying the checkbox label out and a combined
 * button-and-check result back.
 */
using GalreRex.Framework.Wpf.Prism.Enums;
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public class DialogWithCheckConfirmation : Notification
    {
        public MessageBoxWithCheckResult ConfirmResult { get; set; }
        public string CheckboxText { get; set; }
    }
}
