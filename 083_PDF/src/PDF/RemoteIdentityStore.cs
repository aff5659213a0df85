using System;

namespace PDF {
    /// <summary>
    /// Wrapper for CPdfRemoteIdentityStore class.
    /// </summary>
    public partial class RemoteIdentityStore :IDisposable
    {
        /// <summary>
        /// Returns true if store contains identity.
        /// </summary>
        /// <param name="identity">The remote identity in question.</param>
        /// <returns>True if store contains the identity.</returns>
        public unsafe bool Contains(RemoteIdentity identity)
        {
            // The identity's pointer is read without a KeepAlive on identity, so the caller must
            // keep it alive during the call.
            CPdfRemoteIdentity* id = identity.Identity();
            CPdfRemoteIdentityStoreEnum* s = (CPdfRemoteIdentityStoreEnum*)IntPtr.Zero;
            // Zero from the native find means found; any other code, including errors, gives false
            // rather than throwing.
            bool ret = Module1.RemoteIdentityStoreFind(mStore, id, s, null)==0;
            GC.KeepAlive(this);
            return ret;
        }
    
        /// <summary>
        /// Removes remote identity.
        /// </summary>
        /// <param name="identity">The remote identity which has to be removed.</param>
        public unsafe void Remove(RemoteIdentity identity)
        {
            // A failure to remove, such as an identity not in the store, becomes an exception.
            Error.ThrowIfError(Module1.RemoteIdentityStoreRemove(mStore, identity.Identity()));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns a pointer to the wrapped CPdfRemoteIdentityStore instance.
        /// </summary>
        [CLSCompliant(false)]
        internal unsafe CPdfRemoteIdentityStore* Store()
        {
            return mStore;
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
            // Native store release first, then finalization is suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// A reference to PDF Environment.
        /// </summary>
        private Environment mEnv;

        /// <summary>
        /// A pointer to SDK CPdfRemoteIdentityStore instance.
        /// </summary>
        private unsafe CPdfRemoteIdentityStore* mStore;
    }
}
