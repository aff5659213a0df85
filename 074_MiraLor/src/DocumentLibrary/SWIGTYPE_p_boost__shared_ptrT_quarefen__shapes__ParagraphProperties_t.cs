/*
 * The pointer is fixed at construction, since swigCPtr is private and nothing reassigns it;
 * getCPtr is the only way to read it back.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__ParagraphProperties_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__ParagraphProperties_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__ParagraphProperties_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  /// <summary>
  /// Static rather than instance, so that a null wrapper can still be turned into a zero handle.
  /// </summary>
  public static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__ParagraphProperties_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
