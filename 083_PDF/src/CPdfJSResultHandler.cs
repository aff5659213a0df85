/*
 * Opaque 56-byte layout, held by pointer in JSEvalScriptWrapper and exposed through its
 * ResultHandler property.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=56), SuppressMessage("Microsoft.Design", "CA1034"), CompilerGenerated]
internal struct CPdfJSResultHandler
{
    private long alignmentMember;
}
