/*
 * Wraps a native pointer for interop; a default-constructed instance and a null reference both
 * make getCPtr produce a handle whose address is IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__shapes__RichTextFormat {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__shapes__RichTextFormat(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__shapes__RichTextFormat() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__shapes__RichTextFormat obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
