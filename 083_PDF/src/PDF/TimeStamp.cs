using System;

namespace PDF
{
    /// <summary>
    /// Wraps CPdfTimeStamp object returned by SDK.
    /// </summary>
    public partial class TimeStamp : IDisposable
    {
        /// <summary>
        /// Returns timestamp status.
        /// </summary>
        public unsafe TimeStampStatus Status
        {
            get
            {
                // Native codes are cast straight across, so TimeStampStatus must match the native
                // numbering.
                var value = Module1.TimeStampGetStatus(m_pTimeStamp);
                GC.KeepAlive(this);
                return (TimeStampStatus)value;
            }
        }

        /// <summary>
        /// Returns algorithm used for computing the message digest when creating the timestamp.
        /// </summary>
        public unsafe DigestAlgorithm SigningDigestAlgorithm
        {
            get
            {
                // A code not defined in DigestAlgorithm still casts without error and gives an
                // undefined enum value.
                var value = Module1.TimeStampGetDigestAlgorithm(m_pTimeStamp);
                GC.KeepAlive(this);
                return (DigestAlgorithm)value;
            }
        }

        /// <summary>
        /// Returns Encryption algorithm used when creating the timestamp.
        /// </summary>
        public unsafe EncryptAlgorithm SigningEncryptAlgorithm
        {
            get
            {
                // Direct cast; EncryptAlgorithm values must keep the native order, with Unknown at
                // zero.
                var value = Module1.TimeStampGetEncryptAlgorithm(m_pTimeStamp);
                GC.KeepAlive(this);
                return (EncryptAlgorithm)value;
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
            // Releases the native timestamp, then suppresses finalization to avoid a second
            // release.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// A pointer to SDK CPdfTimeStamp.
        /// </summary>
        private unsafe CPdfTimeStamp* m_pTimeStamp;
    }
}
