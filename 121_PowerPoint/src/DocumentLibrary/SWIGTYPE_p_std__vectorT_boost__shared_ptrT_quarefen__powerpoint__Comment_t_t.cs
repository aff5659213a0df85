/*
 * Holds a native pointer of another type in the same way. The HandleRef names this object as its
 * wrapper, which keeps the object alive while a platform call uses the handle.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__powerpoint__Comment_t_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__powerpoint__Comment_t_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__powerpoint__Comment_t_t() {
    // With no arguments, the handle holds a zero pointer and has no wrapper object.
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__powerpoint__Comment_t_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
