/*
 * Adapts delegates to IObserver<T> so callers can subscribe with lambdas. OnCompleted and OnError
 * invoke their delegates only when they are set. OnNext always calls its delegate. The methods are
 * virtual so subclasses can replace any of them.
 */
using System;

namespace Synchronizer.Common
{
    /// <summary>
    /// Creates an IObserver from the corresponding onNext, onError and onCompleted actions.
    /// </summary>
    public class Observer<T> : IObserver<T>
    {
        private readonly Action<T> onNext;
        private readonly Action onCompleted;
        private readonly Action<Exception> onError;

        public Observer(Action<T> onNext)
            : this(onNext, null, null)
        {
        }

        public Observer(Action<T> onNext, Action onCompleted, Action<Exception> onError)
        {
            this.onNext = onNext;
            this.onCompleted = onCompleted;
            this.onError = onError;
        }

        public virtual void OnCompleted()
        {
            this.onCompleted?.Invoke();
        }

        public virtual void OnError(Exception e)
        {
            this.onError?.Invoke(e);
        }

        public virtual void OnNext(T value)
        {
            // There is no null check, so an observer built with a null onNext throws on the first
            // value.
            this.onNext(value);
        }
    }
}
