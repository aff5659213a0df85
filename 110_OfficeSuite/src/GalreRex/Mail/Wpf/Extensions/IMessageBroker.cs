/*
 * Combines the event channel, the MvvmLight messenger and the message observer contracts into one
 * broker type.
 */
using GalreRex.Mail.Common.Interfaces;
using System;
using GalaSoft.MvvmLight.Messaging;

namespace GalreRex.Mail.Wpf.Extensions
{
    public interface IMessageBroker : IEventChannel, IMessenger, IMessageObserver
    {
        IObservable<TMessage> Observe<TMessage>(object recipient);
    }
}
