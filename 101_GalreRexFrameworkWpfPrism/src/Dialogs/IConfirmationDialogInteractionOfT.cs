/*
 * Generic form of the confirmation interaction, for any Prism notification type T.
 */
using Prism.Interactivity.InteractionRequest;
using System;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public interface IConfirmationDialogInteraction<T> : IIteraction<T> where T : INotification
    {
        void ShowDialog(T confirmation, Action<T> callBack);
    }
}
