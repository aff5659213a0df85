/*
 * Copies byte arrays to and from zero-terminated native buffers for P/Invoke custom marshaling.
 * Outgoing arrays go into HGlobal memory that CleanUpNativeData frees, and incoming buffers are
 * read up to their first zero byte.
 */
using System;
using System.Runtime.InteropServices;

public class CStringMarshaler : ICustomMarshaler
{
    private static CStringMarshaler staticInstance;

    public static ICustomMarshaler GetInstance(string cookie)
    {
        // The cookie is ignored, and the instance is cached after the first call.
        return staticInstance ?? (staticInstance = new CStringMarshaler());
    }

    public IntPtr MarshalManagedToNative(object managedObj)
    {
        // Null or any non-byte-array input yields a null pointer.
        if (managedObj is not byte[] managedArray)
        {
            return IntPtr.Zero;
        }

        // A 3-byte array allocates 4 bytes, and the zero goes at offset 3.
        IntPtr storage = Marshal.AllocHGlobal(managedArray.Length + 1); // Null-terminated ANSI string
        Marshal.Copy(managedArray, 0, storage, managedArray.Length);
        Marshal.WriteByte(storage + managedArray.Length, 0); // Append null terminator
        return storage;
    }

    public unsafe object MarshalNativeToManaged(IntPtr nativeData)
    {
        if (nativeData == IntPtr.Zero)
        {
            return null;
        }

        // Find the null terminator in the ANSI string
        byte* nativeBuffer = (byte*)nativeData;
        byte* ptr;
        // Two nonzero bytes followed by a zero give length 2, so the terminator is not copied.
        for (ptr = nativeBuffer; *ptr != 0; ptr++) ;
        int length = (int)(ptr - nativeBuffer);

        byte[] managedArray = new byte[length];
        Marshal.Copy(nativeData, managedArray, 0, length);
        return managedArray;
    }

    public void CleanUpNativeData(IntPtr nativeData)
    {
        Marshal.FreeHGlobal(nativeData);
    }

    public void CleanUpManagedData(object managedObj)
    {
        // No unmanaged resources to clean up in managed environment
    }

    public int GetNativeDataSize()
    {
        // -1 tells the runtime the native size is variable.
        return -1; // Variable-sized, not fixed
    }
}
