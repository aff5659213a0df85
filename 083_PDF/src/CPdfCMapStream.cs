/*
 * Opaque 296-byte native layout; its single private long only sets alignment and exposes nothing
 * to managed code.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

[NativeCppClass, SuppressMessage("Microsoft.Design", "CA1034"), StructLayout(LayoutKind.Sequential, Size=296), CompilerGenerated]
internal struct CPdfCMapStream
{
    private long alignmentMember;
}
