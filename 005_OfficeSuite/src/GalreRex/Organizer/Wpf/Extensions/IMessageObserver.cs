namespace GalreRex.Organizer.Wpf.Extensions
{
    using System;

    /// <summary>
    /// Observes for specific message.
    /// </summary>
    public interface IMessageObserver
    {
        /// <summary>
        /// Observes for message of specific type.
        /// </summary>
        /// <typeparam name="TMessage">The type of the message.</typeparam>
        /// <param name="recipient">The recipient.</param>
        /// <returns>Observable messages.</returns>
        IObservable<TMessage> Observe<TMessage>(object recipient);
    }
}
