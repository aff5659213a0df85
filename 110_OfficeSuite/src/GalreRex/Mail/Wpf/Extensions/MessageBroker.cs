/*
 * Extends the MVVM Light messenger so that every send is dispatched to the UI thread, and exposes
 * registrations as observable streams. Each Send overload hands the base send to DispatcherHelper,
 * which runs it directly when already on the UI thread and queues it there otherwise. The Notify
 * overloads only forward to Send. Observe builds a shared stream for each call. Its first
 * subscriber registers a callback with the messenger, later subscribers share that callback, and
 * the last disposal unregisters it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GalreRex.Mail.Common.Interfaces;
using System.Reactive.Concurrency;

namespace GalreRex.Mail.Wpf.Extensions
{
	public class MessageBroker : Messenger, IMessageBroker
    {
        /// <summary>
        /// Serializes observer notifications so OnNext is not run concurrently by separate
        /// deliveries.
        /// </summary>
        readonly object syncRoot = new object();
        object callbacksListLock = new object();
        /// <summary>
        /// Keeps each active callback referenced for as long as its subscription lasts.
        /// </summary>
        List<object> callbacks = new List<object>();


        public override void Send<TMessage, TTarget>(TMessage message)
        {
	        // When called from a worker thread, this returns before the message is delivered.
	        DispatcherHelper.CheckBeginInvokeOnUI(() => base.Send<TMessage, TTarget>(message));
        }

        public override void Send<TMessage>(TMessage message)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() => base.Send<TMessage>(message));
        }

        public override void Send<TMessage>(TMessage message, object token)
        {
	        DispatcherHelper.CheckBeginInvokeOnUI(() => base.Send<TMessage>(message, token));
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			Justification = "This is verified by the Observable")]
        public IObservable<TMessage> Observe<TMessage>(object recipient)
        {
            return Observable.Create<TMessage>(
                observer =>
                {
                    // wrap IObserver in Action<TMessage>
                    var callback = new Action<TMessage>(msg =>
                    {
                        lock (syncRoot)
                        {
                            observer.OnNext(msg);
                        }
                    });

                    // register the callback on subscribe
                    lock (callbacksListLock)
                    {
                        callbacks.Add(callback);
                    }
                    // Registers under the given recipient, so the Unregister on disposal removes
                    // only this callback for that recipient.
                    Register(recipient, callback);

                    // unregister and free callback on dispose
                    return System.Reactive.Disposables.Disposable.Create(() =>
                    {
                        Unregister(recipient, callback);
                        lock (callbacksListLock)
                        {
                            callbacks.Remove(callback);
                        }
                    });
                })
                .Synchronize()
                .Publish().RefCount();
        }

        public void Notify<TMessage, TTarget>(TMessage message)
        {
            Send<TMessage, TTarget>(message);
        }

        public void Notify<TMessage>(TMessage message)
        {
            Send<TMessage>(message);
        }

        public void Notify<TMessage>(TMessage message, object token)
        {
            Send<TMessage>(message, token);
        }
    }
}
