/*
 * Declares value types whose byte sizes match native C++ classes, so pointers to them can be
 * passed to and offset in unmanaged code; managed code never reads their private fields.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

[StructLayout(LayoutKind.Sequential, Size = 72), NativeCppClass]
internal struct CPdfTextFormatting
{
    /// <summary>
    /// Only the first 8 bytes are named; Size = 72 reserves the rest, so sizeof gives 72.
    /// </summary>
    private long kmn;

    /// <summary>
    /// Each nested struct sets its own Size, independent of the outer struct.
    /// </summary>
    [CLSCompliant(false), NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 48)]
    public struct CSpan
    {
        private long kmp;
    }

    [CLSCompliant(false), NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 56)]
    public struct CParagraph
    {
        private long kmq;
    }

    [CLSCompliant(false), NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 48)]
    public struct CTextRegion
    {
        private long kmo;
    }
}
