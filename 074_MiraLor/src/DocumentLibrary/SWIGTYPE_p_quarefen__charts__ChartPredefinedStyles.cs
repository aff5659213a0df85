/*
 * Opaque pointer holder for interop.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__charts__ChartPredefinedStyles {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__charts__ChartPredefinedStyles(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__charts__ChartPredefinedStyles() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  /// <summary>
  /// Passing null gives HandleRef(null, IntPtr.Zero); an instance made with the parameterless
  /// constructor yields the same zero address, though with no wrapper either.
  /// </summary>
  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__charts__ChartPredefinedStyles obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
