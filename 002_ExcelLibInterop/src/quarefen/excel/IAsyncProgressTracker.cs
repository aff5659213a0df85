/*
 * Opaque eight-byte value for a native C++ class, filled by one private long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace quarefen.excel
{
  [StructLayoutAttribute(LayoutKind.Sequential, Size = 8)]
  [NativeCppClassAttribute]
  internal struct IAsyncProgressTracker
  {
    private long nativeData;
  }
}
