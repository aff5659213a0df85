using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Threading;

namespace OfficeSuite.ReactiveExtensions
{
    /// <summary>
    /// Operators that the suite's observers use (the unseen-messages notificator, the mail list's column setup). Written
    /// from their callers: no part held BufferUntilCalm, and System.Reactive 7 no longer offers ObserveOnDispatcher to
    /// .NET Framework code that it compiles.
    /// </summary>
    public static class ObservableOperators
    {
        /// <summary>
        /// Gathers the items of the source until no new one has come for the given time, then hands them on as one list;
        /// what is left when the source ends is handed on as the last list.
        /// </summary>
        public static IObservable<IList<T>> BufferUntilCalm<T>(this IObservable<T> source, TimeSpan calmTime)
        {
            return Observable.Create<IList<T>>(observer =>
            {
                var shared = source.Publish();
                var subscription = shared.Buffer(() => shared.Throttle(calmTime)).Subscribe(observer);
                return new CompositeDisposable(subscription, shared.Connect());
            });
        }

        /// <summary>
        /// Hands the items on through the dispatcher of the thread that calls this (the window's, for a view model).
        /// </summary>
        public static IObservable<T> ObserveOnDispatcher<T>(this IObservable<T> source)
        {
            return source.ObserveOn(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
        }
    }
}
