/*
 * Carries a native pointer that managed code never reads; getCPtr only passes the value on to
 * native calls.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__ParentCommentIdentifier_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__ParentCommentIdentifier_t(global::System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__ParentCommentIdentifier_t() {
    // Without an argument the wrapper points at zero, the same value getCPtr returns for a null
    // wrapper.
    swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__ParentCommentIdentifier_t obj) {
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }
}

}
