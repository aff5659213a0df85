/*
 * Exposes messages of one type as an IObservable for a given recipient.
 */
using System;

namespace GalreRex.Mail.Wpf.Extensions
{
    public interface IMessageObserver
    {
        IObservable<TMessage> Observe<TMessage>(object recipient);
    }
}
