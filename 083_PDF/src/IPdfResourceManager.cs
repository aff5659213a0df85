/*
 * Opaque 8-byte native layout; its single private long only sets alignment and exposes nothing to
 * managed code.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass, CompilerGenerated, SuppressMessage("Microsoft.Design", "CA1034")]
internal struct IPdfResourceManager
{
    private long alignmentMember;
}
