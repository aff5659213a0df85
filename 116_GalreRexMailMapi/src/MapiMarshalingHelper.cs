/*
 * Reads native MAPI memory into managed values: structures by their marshaled size, strings as
 * ANSI or zero-terminated UTF-8, and arrays of contiguous structures. Read failures become default
 * values instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace GalreRex.Mail.Mapi
{
    public static class MapiMarshalingHelper
    {
        public static T IntPtrToStructure<T>(IntPtr ptr, out int size)
        {
            size = 0;

            try
            {
                var structureType = typeof(T);
                // The size is assigned before PtrToStructure, so a failed read still reports the
                // stride; it stays 0 only if SizeOf itself fails.
                size = Marshal.SizeOf(structureType);

                return (T)Marshal.PtrToStructure(ptr, structureType);
            }
            catch
            {
                return default(T);
            }
        }

        public static string IntPtrToString(IntPtr ptr, bool isAnsiString)
        {
            if (ptr == IntPtr.Zero)
                return null;

            if (isAnsiString)
            {
                return Marshal.PtrToStringAnsi(ptr);
            }
            else
            {
                // Counts bytes up to the first zero byte, so the pointer must reference a
                // zero-terminated buffer.
                int len = 0;
                while (Marshal.ReadByte(ptr, len) != 0)
                {
                    len++;
                }

                byte[] stringBytes = new byte[len];

                Marshal.Copy(ptr, stringBytes, 0, stringBytes.Length);

                return Encoding.UTF8.GetString(stringBytes);
            }
        }

        public static IEnumerable<T> IteratePtr<T>(System.IntPtr ptr, int count)
        {
            var result = new List<T>();
            
            var offset = 0;

            for (int i = 0; i < count; i++)
            {
                try
                {
                    var s = 0;
                    // Elements are read back to back: with a 24-byte structure and a count of 3,
                    // reads happen at offsets 0, 24 and 48. A zero or negative count yields an
                    // empty list.
                    var element = IntPtrToStructure<T>(ptr + offset, out s);
                    offset += s;

                    result.Add(element);
                }
                catch
                {
                    break;
                }
            }

            return result;
        }
    }
}
