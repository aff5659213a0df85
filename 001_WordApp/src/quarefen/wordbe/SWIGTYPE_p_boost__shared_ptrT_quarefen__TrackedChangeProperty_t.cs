/*
 * A typed holder for a native address, kept in a HandleRef; it defines no disposal or release of
 * that address.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {

public class SWIGTYPE_p_boost__shared_ptrT_quarefen__TrackedChangeProperty_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__TrackedChangeProperty_t(IntPtr cPtr, bool futureUse) {
    // Passing this as the wrapper keeps the object alive across interop calls that use the handle.
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__TrackedChangeProperty_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__TrackedChangeProperty_t obj) {
    // A null wrapper maps to a zero handle instead of throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
