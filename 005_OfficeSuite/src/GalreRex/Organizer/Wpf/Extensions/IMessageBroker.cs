namespace GalreRex.Organizer.Wpf.Extensions
{
    using System;

    using GalaSoft.MvvmLight.Messaging;

    using GalreRex.Organizer.Common.Interfaces;

    /// <summary>
    /// Mediates interactions between modules.
    /// </summary>
    public interface IMessageBroker : IEventChannel, IMessenger, IMessageObserver
    {
        /// <summary>
        /// Observes for message of specific type.
        /// </summary>
        /// <typeparam name="TMessage">The type of the message.</typeparam>
        /// <param name="recipient">The recipient.</param>
        /// <returns>Observable messages.</returns>
        new IObservable<TMessage> Observe<TMessage>(object recipient);
    }
}
