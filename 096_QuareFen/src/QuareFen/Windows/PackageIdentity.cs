/*
 * Reads the current process's package family name once and caches it. A 256-character stack buffer
 * is tried first, then a heap buffer of the size Windows reports.
 */
using System;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace QuareFen.Windows
{
    public static class PackageIdentity
    {
        private const int StackBufferLength = 256;

        private static readonly Lazy<string> currentFamilyName = new Lazy<string>(ReadCurrentFamilyName, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

        public static string CurrentFamilyName => currentFamilyName.Value;

        private static string ReadCurrentFamilyName()
        {
            Span<char> stackBuffer = stackalloc char[StackBufferLength];
            uint length = StackBufferLength;
            // length goes in as the buffer capacity and comes back as the size needed or written,
            // counting the null terminator. For example, a 30-character name returns 31.
            var error = PInvoke.GetCurrentPackageFamilyName(ref length, stackBuffer);

            if (error == WIN32_ERROR.NO_ERROR)
            {
                // 'length' includes the trailing null terminator, so skip it here.
                return stackBuffer[..(int)(length - 1)].ToString();
            }

            // Any other error, such as a process with no package identity, gives an empty string,
            // which the Lazy then keeps for the rest of the process.
            if (error != WIN32_ERROR.ERROR_INSUFFICIENT_BUFFER)
            {
                return string.Empty;
            }

            // length now holds the size reported by the first call.
            char[] heapBuffer = new char[length];
            error = PInvoke.GetCurrentPackageFamilyName(ref length, heapBuffer);

            return error != WIN32_ERROR.NO_ERROR ? string.Empty : new string(heapBuffer, 0, (int)(length - 1));
        }
    }
}
