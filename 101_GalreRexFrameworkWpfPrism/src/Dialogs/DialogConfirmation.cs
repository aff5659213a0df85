/*
 * Notification that also carries the pressed button back to the raiser.
 */
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public class DialogConfirmation : Notification
    {
        public MessageBoxResult ConfirmResult { get; set; }
    }
}
