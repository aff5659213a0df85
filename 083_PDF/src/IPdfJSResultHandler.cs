/*
 * Opaque 8-byte native layout with no accessible members; one private long fixes its alignment.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=8), SuppressMessage("Microsoft.Design", "CA1034"), CompilerGenerated]
internal struct IPdfJSResultHandler
{
    private long alignmentMember;
}
