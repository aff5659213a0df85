/*
 * A 16-byte native-layout struct; only its first 8 bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PDF
{
    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
    internal struct CPdfPageObserver
    {
        private long kfs;
    }
}
