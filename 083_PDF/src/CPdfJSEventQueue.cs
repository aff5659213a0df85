/*
 * Public opaque 136-byte layout, reached only through the pointer that JSEventQueue.GetEventQueue
 * returns.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

[SuppressMessage("Microsoft.Design", "CA1034"), CompilerGenerated, StructLayout(LayoutKind.Sequential, Size=136), NativeCppClass]
public struct CPdfJSEventQueue
{
    private long alignmentMember;
}
