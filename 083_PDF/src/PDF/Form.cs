using System;
using System.Runtime.InteropServices;

namespace PDF
{
    /// <summary>
    /// Wrapper for CPdfForm class.
    /// </summary>
    public partial class Form : IDisposable
    {
        public FormField AddField<T>() where T : FormField
        {
            // The cast picks the string overload, passing null as the name.
            return AddField<T>((string?)null);
        }

        /// <summary>
        /// Removes a form field from the form and all visible representation of this field.
        /// </summary>
        /// <param name="field">A FormField instance.</param>
        public unsafe void RemoveField(FormField field)
        {
            // The field is removed from the native form; the managed wrapper itself is not
            // disposed here.
            Error.ThrowIfError(Module1.FormRemoveField(m_pForm, field.PdfFormField()));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Merges all fields with their widget annotations.
        /// </summary>
        public unsafe void LockFields()
        {
            Error.ThrowIfError(Module1.FormLockFields(m_pForm));
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Returns a value indicating whether the form has no fields.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe bool IsEmpty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Native bool marshalled as one byte (U1).
                bool empty = Module1.FormIsEmpty(m_pForm);
                GC.KeepAlive(this);
                return empty;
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
            // Releases the native form, then suppresses finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Pointer to CPdfForm.
        /// </summary>
        private unsafe CPdfForm* m_pForm;
            
        /// <summary>
        /// Reference to PDF Document.
        /// </summary>
        private Document m_document;
    }
}
