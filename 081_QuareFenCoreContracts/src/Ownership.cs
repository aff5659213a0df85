using System;

namespace QuareFen.Core.Contracts
{
    /// <summary>
    /// Hands a value on together with its lifetime: the receiver of the <see cref="Owned{T}"/>
    /// disposes the value when it is done with it.
    /// </summary>
    public static class Ownership
    {
        public static Owned<T> Transfer<T>(T value) => new Owned<T>(value, value as IDisposable);
    }
}
