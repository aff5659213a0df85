/*
 * Two native-layout structs, of 56 and 80 bytes, each naming only its first 8-byte field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 56), NativeCppClass]
internal struct CPdfStructMarkedContent
{
    private long jpm;
}

[StructLayout(LayoutKind.Sequential, Size = 80), NativeCppClass]
internal struct CPdfStructMarkedContentExtension
{
    private long jtg;
}
