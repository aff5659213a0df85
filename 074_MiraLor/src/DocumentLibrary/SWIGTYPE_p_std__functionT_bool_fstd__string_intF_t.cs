/*
 * Keeps a native pointer as a HandleRef for passing back to native calls; the class offers no way
 * to read or use what it points to, only to hand it on through getCPtr.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_std__functionT_bool_fstd__string_intF_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__functionT_bool_fstd__string_intF_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__functionT_bool_fstd__string_intF_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__functionT_bool_fstd__string_intF_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
