/*
 * Stores a native pointer that managed code does not read, and hands it back through getCPtr for
 * unmanaged calls.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__MasterSheet_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__MasterSheet_t(global::System.IntPtr cPtr, bool futureUse) {
    // Pairing the pointer with this keeps the wrapper from being collected while a call uses the
    // HandleRef.
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__MasterSheet_t() {
    swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__MasterSheet_t obj) {
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }
}

}
