using System;
using Permissions = PDF.Controls.Permissions;

namespace PDF
{
    /// <summary>
    /// Wraps CPdfSignature object returned by SDK.
    /// </summary>
    public partial class Signature : IDisposable
    {
        /// <summary>
        /// Factory method.
        /// </summary>
        public static unsafe Signature Create(CPdfSignature* signature)
        {
            // The pointer goes straight to the constructor; no null check is made here.
            return new Signature(signature);
        }

        /// <summary>
        /// Returns lockdown information.
        /// </summary>
        public unsafe Permissions Permissions
        {
            get
            {
                var value = Module1.SignatureGetPermissions(m_pSignature);
                GC.KeepAlive(this);
                // Widening to long before the cast keeps the native bit flags intact in
                // Permissions.
                return (Permissions)(long)value;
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
            // Native release first, then finalization is suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// A pointer to SDK CPdfSignature.
        /// </summary>
        private unsafe CPdfSignature* m_pSignature;
    }
}
