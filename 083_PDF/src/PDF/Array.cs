using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace PDF
{
    /// <summary>
    /// This class represents a PDF array object. A PDF array is a one-dimensional
    /// collection of objects arranged sequentially. Unlike arrays in many 	
    /// other computer languages, PDF arrays may be heterogeneous; 
    /// that is, an array's elements may be any combination of numbers, strings,
    /// dictionaries, or any other objects, including other arrays.
    /// </summary> 
    public partial class Array : IDisposable
    {
        unsafe protected CPdfArray* m_pArray = null;   //array object wrapped around the native array
        /// <summary>
        /// Creates a new array.
        /// </summary>
        unsafe public Array() 
        {
            // This wrapper owns the created native array; Dispose or the finalizer releases it.
            m_pArray = UnsafeNativeMethods.CreatePdfArray();
        }

        private void Destroy()
        {
            ReleaseNativeArray();
        }
        /// <summary>
        /// Releases the native array when the wrapper is collected.
        /// </summary>
        ~Array() 
        {
            // Covers wrappers that were never disposed.
            Destroy();
        }

        /// <summary>
        /// Determines the number of objects in the array.
        /// </summary>		
        unsafe public int Size
        {
            get
            {
                return (int)UnsafeNativeMethods.GetPdfArraySize(m_pArray);
            }
        }

        /// <summary>
        /// Actual pointer to the native PdfArray object.		
        /// </summary>
        unsafe public CPdfArray* PdfArray()
        {
            // The pointer stays owned by this wrapper and must not be used after disposal.
            return m_pArray;
        }

        /// <summary>
        /// Appends object to the end of the array
        /// </summary>		
        /// <param name="id">Identifier of the element to be appended to the array.</param>
        unsafe public void Append(ObjectId id)
        {
            // The indirect reference is passed as separate object and generation numbers.
            uint mObject = id.mObject;uint mGeneration = id.mGeneration;
            Error.ThrowIfError(UnsafeNativeMethods.AppendToPdfArray(m_pArray, mObject, mGeneration));
        }

        /// <summary>
        /// Appends object to the end of the array
        /// </summary>		
        /// <param name="value">Value of the element to be appended to the array.</param>
        unsafe public void Append(Int32 value) 
        {
            Error.ThrowIfError(UnsafeNativeMethods.AppendToPdfArray(m_pArray, value));
        }

        /// <summary>
        /// Appends object to the end of the array
        /// </summary>		
        /// <param name="value">Value of the element to be appended to the array.</param>
        unsafe public void Append(float value)
        {
            Error.ThrowIfError(UnsafeNativeMethods.AppendToPdfArray(m_pArray, value));
        }

        /// <summary>
        /// Appends a real number to the end of the array.
        /// </summary>
        unsafe public void Append(double value)
        {
            Error.ThrowIfError(UnsafeNativeMethods.AppendToPdfArray(m_pArray, value));
        }

        /// <summary>
        /// Appends a string object holding the bytes to the end of the array.
        /// </summary>
        unsafe public void Append(byte[] value)
        {
            fixed (byte* bytes = value)
                Error.ThrowIfError(UnsafeNativeMethods.AppendToPdfArray(m_pArray, bytes, (uint)value.Length));
        }

        /// <summary>
        /// Appends object to the end of the array
        /// </summary>		
        /// <param name="value">Value of the element to be appended to the array.</param>
        unsafe public void AppendName(String value)
        {
            // The native call takes a null-terminated ANSI string, so the name is copied into
            // unmanaged memory.
            IntPtr str = Marshal.StringToHGlobalAnsi(value);
            int errorCode = UnsafeNativeMethods.AppendToPdfArray(m_pArray, (sbyte*)str.ToPointer());
            // Freed before the error check so a failing append cannot leak the copy.
            Marshal.FreeHGlobal(str);
            Error.ThrowIfError(errorCode);
        }


        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native storage is released whether or not managed resources are being disposed.
            if (disposing)
            {
                ReleaseNativeArray();
            }
            else
            {
                ReleaseNativeArray();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The native array is already released, so finalization is suppressed to avoid
            // releasing it twice.
            GC.SuppressFinalize(this);
        }
    }
}
