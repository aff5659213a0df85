/*
 * Wraps a native hyperlink location, built from a hyperlink, a slide index, a shape id and
 * optionally a text start and end, behind a handle. Each getter passes that handle to a
 * PowerPointMidPINVOKE function and wraps or returns the result. Objects made by the public
 * constructors own their native memory. Dispose frees that memory once, and the finalizer frees it
 * if Dispose was never called.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class HyperlinkLocation : IDisposable {
  /// <summary>
  /// Handle to the native object; HandleRef keeps this wrapper reachable while a native call that
  /// receives it is running.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when Dispose must delete the native object; it is cleared before the delete so the delete
  /// runs at most once.
  /// </summary>
  protected bool swigCMemOwn;

  internal HyperlinkLocation(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(HyperlinkLocation obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~HyperlinkLocation() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PowerPointMidPINVOKE.delete_HyperlinkLocation(swigCPtr);
        }
        // Zeroed even for non-owned handles, so repeated Dispose calls, including the one from the
        // finalizer, skip this block.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public HyperlinkLocation(PPHyperlink hyperlink, int slideIndex, ShapeIdType shapeId) : this(PowerPointMidPINVOKE.new_HyperlinkLocation__SWIG_0(PPHyperlink.getCPtr(hyperlink), slideIndex, ShapeIdType.getCPtr(shapeId)), true) {
    // Native failures are queued as a pending exception and rethrown here, once the wrapper
    // already holds the new pointer.
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public HyperlinkLocation(PPHyperlink hyperlink, int slideIndex, ShapeIdType shapeId, int textStart, int textEnd) : this(PowerPointMidPINVOKE.new_HyperlinkLocation__SWIG_1(PPHyperlink.getCPtr(hyperlink), slideIndex, ShapeIdType.getCPtr(shapeId), textStart, textEnd), true) {
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public HyperlinkLocation() : this(PowerPointMidPINVOKE.new_HyperlinkLocation__SWIG_2(), true) {
  }

  public PPHyperlink getHyperlink() {
    IntPtr cPtr = PowerPointMidPINVOKE.HyperlinkLocation_getHyperlink(swigCPtr);
    // A zero pointer becomes null; otherwise the returned wrapper owns, and will later free, the
    // native object.
    PPHyperlink ret = (cPtr == IntPtr.Zero) ? null : new PPHyperlink(cPtr, true);
    return ret;
  }

  public int getSlideIndex() {
    int ret = PowerPointMidPINVOKE.HyperlinkLocation_getSlideIndex(swigCPtr);
    return ret;
  }

  public ShapeIdType getShapeId() {
    ShapeIdType ret = new ShapeIdType(PowerPointMidPINVOKE.HyperlinkLocation_getShapeId(swigCPtr), true);
    return ret;
  }

  public int getTextStart() {
    int ret = PowerPointMidPINVOKE.HyperlinkLocation_getTextStart(swigCPtr);
    return ret;
  }

  public int getTextEnd() {
    int ret = PowerPointMidPINVOKE.HyperlinkLocation_getTextEnd(swigCPtr);
    return ret;
  }

  public bool inText() {
    bool ret = PowerPointMidPINVOKE.HyperlinkLocation_inText(swigCPtr);
    return ret;
  }

}

}
