/*
 * Keeps one native address for interop calls; getCPtr returns the stored HandleRef, or a HandleRef
 * with no wrapper and a zero address when the argument is null.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__android__msPointT_int_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__android__msPointT_int_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__android__msPointT_int_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__android__msPointT_int_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
