using System;
using System.Threading;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// Runs the given action when disposed, once however often it is disposed.
    /// </summary>
    public sealed class DisposableAction : IDisposable
    {
        private Action action;

        public DisposableAction(Action action)
        {
            this.action = action;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref action, null)?.Invoke();
        }
    }
}
