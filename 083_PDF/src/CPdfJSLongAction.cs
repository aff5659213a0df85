/*
 * Opaque 40-byte native layout with no accessible members; one private long fixes its alignment.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[SuppressMessage("Microsoft.Design", "CA1034"), NativeCppClass, CompilerGenerated, StructLayout(LayoutKind.Sequential, Size=40)]
internal struct CPdfJSLongAction
{
    private long alignmentMember;
}
