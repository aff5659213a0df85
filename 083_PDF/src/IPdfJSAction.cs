/*
 * Opaque 8-byte layout with no accessible members, handled here only through the pointer that
 * CJSAction stores.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

[SuppressMessage("Microsoft.Design", "CA1034"), CompilerGenerated, NativeCppClass, StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IPdfJSAction
{
    private long alignmentMember;
}
