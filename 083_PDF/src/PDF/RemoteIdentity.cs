using System;

namespace PDF {
    /// <summary>
    /// Wrapper for CPdfRemoteIdentity class.
    /// </summary>
    public partial class RemoteIdentity : IDisposable
    {
        /// <summary>
        /// Returns an instance of CPdfRemoteIdentity class.
        /// </summary>
        /// <returns>An instance of CPdfRemoteIdentity class.</returns>
        [CLSCompliant(false)]
        internal unsafe CPdfRemoteIdentity* Identity()
        {
            // Raw pointer, valid only while this identity is alive and undisposed.
            return mIdentity;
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
            // Releases the native identity, then suppresses finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// A pointer to SDK RemoteIdentity.
        /// </summary>
        private unsafe CPdfRemoteIdentity* mIdentity;
    }
}
