using System;

namespace PDF
{
    /// <summary>
    /// Base class for PDF destination.
    /// </summary>
    public partial class Destination : IDisposable
    {
        /// <summary>
        /// Returns destination type.
        /// </summary>
        public unsafe DestinationType Type
        {
            // Reads the first int stored at the native destination as its type tag, so the native
            // object must place the type there; this reads through a null pointer once the object
            // is released.
            get
            {
                int value=*(int*)m_pDestination;
                // Keeps this wrapper reachable until the read finishes, so a finalizer cannot free
                // the native destination mid-read.
                GC.KeepAlive(this);
                return (DestinationType)value;
            }
        }
    
        /// <summary>
        /// Disposes this object and all of its unmanaged resources.
        /// </summary>
        /// <param name="disposing">true if called from IDispose.Dispose, false if called during finalization.</param>
        protected virtual void Dispose(bool disposing)
        {
            Release();
        }

        /// <override></override>
        public void Dispose()
        {
            // Dispose(true) releases the native destination before finalization is suppressed, so
            // the pointer is never left without an owner.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A pointer to SDK CPdfDestination.
        /// </summary>
        protected unsafe CPdfDestination* m_pDestination;
    }
}
