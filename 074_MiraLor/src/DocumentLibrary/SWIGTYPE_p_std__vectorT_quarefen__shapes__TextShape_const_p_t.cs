/*
 * Holds an opaque native pointer in a HandleRef so it can be handed back to native calls without
 * any typed access to the data it points at.
 */
using System;
using System.Runtime.InteropServices;
namespace DocumentLibrary {
  public class SWIGTYPE_p_std__vectorT_quarefen__shapes__TextShape_const_p_t {
    private HandleRef swigCPtr;

    public SWIGTYPE_p_std__vectorT_quarefen__shapes__TextShape_const_p_t(IntPtr cPtr, bool futureUse) {
      // The HandleRef names this wrapper as owner, keeping it reachable while the handle is in a
      // native call; futureUse is not read.
      swigCPtr = new HandleRef(this, cPtr);
    }

    public SWIGTYPE_p_std__vectorT_quarefen__shapes__TextShape_const_p_t() {
      // Carries a zero pointer with no owner, the same handle getCPtr returns for null.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }

    public static HandleRef getCPtr(SWIGTYPE_p_std__vectorT_quarefen__shapes__TextShape_const_p_t obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }
  }
}
