/*
 * Opaque 24-byte value for a native C++ class; Size reserves 16 bytes beyond its long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace quarefen.excel
{
  [StructLayoutAttribute(LayoutKind.Sequential, Size = 24)]
  [NativeCppClassAttribute]
  internal struct cancel_operation
  {
    private long nativeData;
  }
}
