using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Marshals strings that cross into and out of the native document engine as NUL-terminated
/// UTF-8, the encoding of the engine's std::string; the SWIG wrappers name it on their string
/// parameters.
/// </summary>
public class UTF8Marshaler : ICustomMarshaler
{
    private static readonly UTF8Marshaler instance = new UTF8Marshaler();

    public static ICustomMarshaler GetInstance(string cookie)
    {
        return instance;
    }

    public IntPtr MarshalManagedToNative(object managedObj)
    {
        if (managedObj == null)
        {
            return IntPtr.Zero;
        }

        byte[] bytes = Encoding.UTF8.GetBytes((string)managedObj);
        IntPtr native = Marshal.AllocHGlobal(bytes.Length + 1);
        Marshal.Copy(bytes, 0, native, bytes.Length);
        Marshal.WriteByte(native, bytes.Length, 0);
        return native;
    }

    public object MarshalNativeToManaged(IntPtr pNativeData)
    {
        if (pNativeData == IntPtr.Zero)
        {
            return null;
        }

        int length = 0;
        while (Marshal.ReadByte(pNativeData, length) != 0)
        {
            length++;
        }

        byte[] bytes = new byte[length];
        Marshal.Copy(pNativeData, bytes, 0, length);
        return Encoding.UTF8.GetString(bytes);
    }

    public void CleanUpNativeData(IntPtr pNativeData)
    {
        if (pNativeData != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(pNativeData);
        }
    }

    public void CleanUpManagedData(object managedObj)
    {
    }

    public int GetNativeDataSize()
    {
        return -1;
    }
}
