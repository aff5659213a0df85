using System;

namespace QuareFen.Core.Contracts
{
    /// <summary>
    /// A value handed out together with the lifetime that owns it; disposing the wrapper ends
    /// that lifetime, and with it the value.
    /// </summary>
    public class Owned<T> : IDisposable
    {
        private readonly IDisposable lifetime;

        public Owned(T value, IDisposable lifetime)
        {
            Value = value;
            this.lifetime = lifetime;
        }

        public T Value { get; }

        public void Dispose() => lifetime?.Dispose();
    }
}
