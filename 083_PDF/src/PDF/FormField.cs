using System;

namespace PDF
{
    /// <summary>
    /// Wrapper for CPdfFormField class.
    /// </summary>
    public partial class FormField : IDisposable
    {
        /// <summary>
        /// Document.
        /// </summary>
        protected Document Document
        {
            get { return mDocument; }
        }

        /// <summary>
        /// Sets flags.
        /// </summary>
        protected unsafe void SetFlag( int flag, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value )
        {
            // The flag value acts as its own mask: setting passes flag as both mask and value,
            // clearing passes 0 with the same mask, so other bits stay untouched.
            int error;
            if (value)
                error = Module1.FormFieldSetFlags( m_pField, flag, flag );
            else
                error = Module1.FormFieldSetFlags( m_pField, flag, 0 );
            Error.ThrowIfError(error);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns a pointer to CPdfFormField.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe CPdfFormField* PdfFormField()
        {
            return m_pField;
        }
    
        /// <summary>
        /// Get or Set value of the read only flag.
        /// </summary>
        public unsafe bool IsReadOnly
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // Masked read compared with the mask itself; bit 1 is read-only.
                bool value = Module1.FormFieldGetFlags(PdfFormField(), 1) == 1;
                GC.KeepAlive(this);
                return value;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                SetFlag(1, value);
            }
        }
        
        /// <summary>
        /// Get or Set value of the required flag.
        /// </summary>
        public unsafe bool IsRequired
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // Bit 2 is the required flag, tested the same masked way.
                bool value = Module1.FormFieldGetFlags(PdfFormField(), 2) == 2;
                GC.KeepAlive(this);
                return value;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                SetFlag(2, value);
            }
        }

        /// <summary>
        /// Gets or sets number indicating how the text is laid out within a text field.
        /// </summary>
        public unsafe int TextAlignment
        {
            get
            {
                int value = Module1.FormFieldGetTextAlignment(m_pField);
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // The value goes to the native side unchecked; it rejects a bad alignment by
                // returning an error code.
                Error.ThrowIfError(Module1.FormFieldSetTextAlignment(m_pField, value));
                GC.KeepAlive(this);
            }
        }
        
        /// <summary>
        /// Sets the value to the value of the 'DV' key.
        /// </summary>
        public unsafe void ResetValue()
        {
            // Fails with an exception when the native reset returns an error.
            Error.ThrowIfError(Module1.FormFieldResetValue(PdfFormField()));
            GC.KeepAlive(this);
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
            // Native field release first, then finalization is suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Reference to of the document.
        /// </summary>
        private Document mDocument;

        /// <summary>
        /// Pointer to the wrapped CPdfFormField.
        /// </summary>
        private unsafe CPdfFormField* m_pField;
    }
}
