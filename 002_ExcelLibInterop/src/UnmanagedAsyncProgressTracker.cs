/*
 * Opaque 16-byte value for a native C++ class; Size pads past its eight-byte long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

[StructLayoutAttribute(LayoutKind.Sequential, Size = 16)]
[NativeCppClassAttribute]
internal struct UnmanagedAsyncProgressTracker
{
  private long nativeData;
}
