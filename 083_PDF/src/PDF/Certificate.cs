using System;
using System.Runtime.InteropServices;

namespace PDF
{
    /// <summary>
    /// Wraps CPdfCertificate object returned by SDK.
    /// </summary>
    public partial class Certificate : IDisposable
    {
        /// <summary>
        /// Returns certificate status.
        /// </summary>
        public unsafe CertificateStatus Status
        {
            get
            {
                // Casts the native code straight to CertificateStatus, so both enums must share
                // their numbering.
                var value = Module1.CertificateGetStatus(m_pCertificate);
                GC.KeepAlive(this);
                return (CertificateStatus)value;
            }
        }
    
        /// <summary>
        /// Returns certificate chain status.
        /// </summary>
        public unsafe CertificateStatus ChainStatus
        {
            get
            {
                // Status of the whole chain, separate from this certificate's own Status.
                var value = Module1.CertificateGetChainStatus(m_pCertificate);
                GC.KeepAlive(this);
                return (CertificateStatus)value;
            }
        }

        /// <summary>
        /// Returns true if this certificate or any of its parents is marked as trusted.
        /// </summary>
        public unsafe bool IsTrusted
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // The native bool is marshalled as one byte (U1) to match its C++ bool.
                bool value = Module1.CertificateIsTrusted(m_pCertificate);
                GC.KeepAlive(this);
                return value;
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
            // Native release first, then the finalizer is suppressed so the certificate is freed
            // only once.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// A pointer to SDK CPdfCertificate.
        /// </summary>
        private unsafe CPdfCertificate* m_pCertificate;
    }
}
