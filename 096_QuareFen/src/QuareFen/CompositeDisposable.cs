using System;

namespace QuareFen
{
    /// <summary>
    /// The subscriptions of an object, released together: Clear disposes those held so far and keeps the set usable for
    /// the next activation; after Dispose, whatever is added is disposed at once. The work is Rx's CompositeDisposable's.
    /// </summary>
    public class CompositeDisposable : IDisposable
    {
        private readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();

        public void Add(IDisposable disposable) => disposables.Add(disposable);

        public void Clear() => disposables.Clear();

        public void Dispose() => disposables.Dispose();
    }
}
