using System;
using System.Collections.Generic;

namespace OnlineImageSearch
{
    /// <summary>
    /// A list that calls Dispose on all of its items when one
    /// calls its own Dispose
    /// </summary>
    /// <typeparam name="T">
    /// An IDisposable class
    /// </typeparam>
    public class DisposableList<T> : List<T>, IDisposable where T : IDisposable
    {
        private bool disposed;

        public void Dispose()
        {
            // Later calls do nothing, so the finalizer's Dispose after an explicit one disposes no
            // item twice.
            if (!disposed)
            {
                try
                {
                    foreach (var item in this)
                    {
                        item.Dispose();
                    }
                }
                finally
                {
                    // Set even if an item throws, so the items after the throwing one are then
                    // never disposed.
                    disposed = true;
                }
            }
        }

        ~DisposableList()
        {
            Dispose();
        }
    }
}
