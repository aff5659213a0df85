/*
 * Opaque 32-byte native layout with no accessible members; one private long fixes its alignment.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[SuppressMessage("Microsoft.Design", "CA1034"), CompilerGenerated, StructLayout(LayoutKind.Sequential, Size=32), NativeCppClass]
internal struct CPdfJSAction
{
    private long alignmentMember;
}
