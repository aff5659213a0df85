/*
 * Opaque 264-byte native layout; its single private long only sets alignment and exposes nothing
 * to managed code.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

[SuppressMessage("Microsoft.Design", "CA1034"), NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size=264), CompilerGenerated]
internal struct CJSEngineTestImpl
{
    private long alignmentMember;
}
