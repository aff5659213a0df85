/*
 * Opaque 8-byte layout with no accessible members, handled by pointer through
 * JSEvalScriptWrapper's Callback property.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

[NativeCppClass, CompilerGenerated, SuppressMessage("Microsoft.Design", "CA1034"), StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IPdfJSObjectCallback
{
    private long alignmentMember;
}
