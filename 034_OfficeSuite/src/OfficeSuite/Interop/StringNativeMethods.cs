using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace OfficeSuite.Interop
{
    /// <summary>
    /// Culture-aware string search through Windows' FindNLSStringEx.
    /// </summary>
    public static class StringNativeMethods
    {
        [Flags]
        public enum FindNLSStringFlags : uint
        {
            NORM_IGNORECASE = 0x00000001,
            NORM_IGNORENONSPACE = 0x00000002,
            FIND_STARTSWITH = 0x00100000,
            FIND_ENDSWITH = 0x00200000,
            FIND_FROMSTART = 0x00400000,
            FIND_FROMEND = 0x00800000
        }

        public struct FindNLSStringResult
        {
            public int Index;
            public int Length;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int FindNLSStringEx(string localeName, FindNLSStringFlags findNLSStringFlags, string sourceString,
            int sourceLength, string stringValue, int valueLength, out int found, IntPtr versionInformation, IntPtr reserved, IntPtr sortHandle);

        /// <summary>
        /// Finds value in text from startAt on; null when it is not there.
        /// </summary>
        public static FindNLSStringResult? FindNLSStringEx(CultureInfo culture, FindNLSStringFlags flags, string text, int startAt, string value)
        {
            var source = text.Substring(startAt);
            var index = FindNLSStringEx(culture.Name, flags, source, source.Length, value, value.Length, out var found, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (index < 0)
            {
                return null;
            }
            return new FindNLSStringResult { Index = startAt + index, Length = found };
        }
    }
}
