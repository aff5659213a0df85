/*
 * Raises added, removed and updated events that carry typed data items; implementers must also be
 * disposable.
 */
using System;

namespace GalreRex.Mail.Wpf.DataVirtualization
{
    public interface IDataChangeNotifier<T> : IDisposable
    {
        event EventHandler<DataItemsEventArgs<T>> DataAdded;
        event EventHandler<DataItemsEventArgs<T>> DataRemoved;
        event EventHandler<DataItemsEventArgs<T>> DataUpdated;
    }
}
