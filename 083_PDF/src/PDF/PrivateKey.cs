using System;

namespace PDF
{
    /// <summary>
    /// Wraps CPdfPrivateKey object.
    /// </summary>
    public partial class PrivateKey : IDisposable
    {
        /// <summary>
        /// Returns the CPdfPrivateKey object.
        /// </summary>
        /// <returns>The CPdfPrivateKey object.</returns>
        [CLSCompliant(false)]
        internal unsafe CPdfPrivateKey* PdfPrivateKey()
        {
            // Internal raw pointer, valid only until this key is disposed.
            return mPrivateKey;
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
            // Native key release first, then finalization is suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// A pointer to SDK PrivateKey.
        /// </summary>
        private unsafe CPdfPrivateKey* mPrivateKey;
    }
}
