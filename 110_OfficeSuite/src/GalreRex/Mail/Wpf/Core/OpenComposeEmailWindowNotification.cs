/*
 * Abstract Prism notification base with no members of its own, for compose-window requests.
 */
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Mail.Wpf.Core
{
    public abstract class OpenComposeEmailWindowNotification : Notification
    {
        protected OpenComposeEmailWindowNotification()
        {
        }
    }
}
