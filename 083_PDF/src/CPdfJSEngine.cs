/*
 * Public opaque 240-byte layout, reached only as the CPdfJSEngine** output of
 * JSEventQueue.CreateJSEngine.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[SuppressMessage("Microsoft.Design", "CA1034")]
[CompilerGenerated]
[StructLayout(LayoutKind.Sequential, Size=240)]
public struct CPdfJSEngine
{
    private long alignmentMember;
}
