namespace GalreRex.Organizer.Wpf.DataVirtualization
{
    using System;

    /// <summary>
    /// Notifies observer about data changes.
    /// </summary>
    /// <typeparam name="T">The type of the data item.</typeparam>
    public interface IDataChangeNotifier<T> : IDisposable
    {
        /// <summary>
        /// Occurs when [data added].
        /// </summary>
        event EventHandler<DataItemsEventArgs<T>> DataAdded;

        /// <summary>
        /// Occurs when [data removed].
        /// </summary>
        event EventHandler<DataItemsEventArgs<T>> DataRemoved;

        /// <summary>
        /// Occurs when [data updated].
        /// </summary>
        event EventHandler<DataItemsEventArgs<T>> DataUpdated;
    }
}
