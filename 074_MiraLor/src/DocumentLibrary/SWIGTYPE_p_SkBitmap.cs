/*
 * Keeps an opaque native pointer in a HandleRef tied to this wrapper, and getCPtr passes it to
 * native calls, giving a zero handle for a null wrapper.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class SWIGTYPE_p_SkBitmap {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_SkBitmap(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_SkBitmap() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_SkBitmap obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
