/*
 * Wraps a native ink editor behind a handle and forwards each call to PowerPointMidPINVOKE, with
 * swigCPtr as the first argument. Managed arguments such as Color, TouchPoint, Matrix3 and RectF
 * are passed as their own handles, and enums cross as their int values. Calls followed by a
 * SWIGPendingException check rethrow, as a managed exception, any error the native layer recorded
 * during that call. Nothing in this class enforces an order among the begin, add, end, save, draw
 * and erase calls. Its only state is the handle and the ownership flag.
 */
namespace DocumentLibrary {
using System;
using System.Runtime.InteropServices;

public class InkEditor : global::System.IDisposable {
  /// <summary>
  /// HandleRef ties the native pointer to this wrapper, so the wrapper cannot be collected while a
  /// native call that uses it is still running.
  /// </summary>
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;
  /// <summary>
  /// True while this wrapper must delete the native object. Dispose clears it before the delete, so
  /// the object is freed at most once.
  /// </summary>
  protected bool swigCMemOwn;

  /// <summary>
  /// The pointer is wrapped as given. With cMemoryOwn false, Dispose only forgets the pointer and
  /// leaves the object to its other owner.
  /// </summary>
  public InkEditor(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so a null argument reaches native code as a null pointer
  /// instead of throwing here.
  /// </summary>
  public static global::System.Runtime.InteropServices.HandleRef getCPtr(InkEditor obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer reuses Dispose, so a wrapper that was never disposed still frees its owned
  /// native object when it is collected.
  /// </summary>
  ~InkEditor() {
    Dispose();
  }

  public virtual void Dispose() {
    // The lock serializes Dispose with a concurrent call, such as one from the finalizer thread.
    // Zeroing the handle turns any later Dispose into a no-op, and SuppressFinalize stops the
    // finalizer from running again.
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PowerPointMidPINVOKE.delete_InkEditor(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      global::System.GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// This overload, with drawableCount, uses a different native entry point from the four-argument
  /// overload below. brushColor goes by handle, so a null Color arrives as a null pointer.
  /// </summary>
  public virtual void beginInking(int ownerIndex, InkBrushType brushType, float brushWidth, Color brushColor, uint drawableCount) {
    PowerPointMidPINVOKE.InkEditor_beginInking__SWIG_0(swigCPtr, ownerIndex, (int)brushType, brushWidth, Color.getCPtr(brushColor), drawableCount);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void beginInking(int ownerIndex, InkBrushType brushType, float brushWidth, Color brushColor) {
    PowerPointMidPINVOKE.InkEditor_beginInking__SWIG_1(swigCPtr, ownerIndex, (int)brushType, brushWidth, Color.getCPtr(brushColor));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// startPoint is passed by the handle of the caller's TouchPoint. No managed copy is made here,
  /// and the same holds for addInkPoint.
  /// </summary>
  public virtual void beginInkSubpath(TouchPoint startPoint) {
    PowerPointMidPINVOKE.InkEditor_beginInkSubpath(swigCPtr, TouchPoint.getCPtr(startPoint));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void addInkPoint(TouchPoint point) {
    PowerPointMidPINVOKE.InkEditor_addInkPoint(swigCPtr, TouchPoint.getCPtr(point));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual bool endInkSubpath() {
    bool ret = PowerPointMidPINVOKE.InkEditor_endInkSubpath(swigCPtr);
    return ret;
  }

  public virtual void endInking() {
    PowerPointMidPINVOKE.InkEditor_endInking(swigCPtr);
  }

  public virtual bool isInking() {
    bool ret = PowerPointMidPINVOKE.InkEditor_isInking(swigCPtr);
    return ret;
  }

  public virtual bool isCreatingInkSubpath() {
    bool ret = PowerPointMidPINVOKE.InkEditor_isCreatingInkSubpath(swigCPtr);
    return ret;
  }

  public virtual bool hasUnsavedInk() {
    bool ret = PowerPointMidPINVOKE.InkEditor_hasUnsavedInk(swigCPtr);
    return ret;
  }

  public virtual bool saveInk() {
    bool ret = PowerPointMidPINVOKE.InkEditor_saveInk(swigCPtr);
    return ret;
  }

  /// <summary>
  /// pixels is passed as a raw address next to width and height. Nothing here checks the buffer
  /// against those sizes, and the caller keeps ownership of the buffer. The overload without
  /// drawableIndex calls a separate native entry point.
  /// </summary>
  public void drawInk(int ownerIndex, IntPtr pixels, int width, int height, Matrix3 grMatrix, bool drawChangesSinceLastDrawingOnly, bool clearBitmap, uint drawableIndex) {
    PowerPointMidPINVOKE.InkEditor_drawInk__SWIG_0(swigCPtr, ownerIndex, pixels, width, height, Matrix3.getCPtr(grMatrix), drawChangesSinceLastDrawingOnly, clearBitmap, drawableIndex);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public void drawInk(int ownerIndex, IntPtr pixels, int width, int height, Matrix3 grMatrix, bool drawChangesSinceLastDrawingOnly, bool clearBitmap) {
    PowerPointMidPINVOKE.InkEditor_drawInk__SWIG_1(swigCPtr, ownerIndex, pixels, width, height, Matrix3.getCPtr(grMatrix), drawChangesSinceLastDrawingOnly, clearBitmap);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Both owner bounds and the insideRange flag go to native code unchanged. No range check happens
  /// here, so firstOwnerIndex 5 with endOwnerIndex 2 is passed through as it is.
  /// </summary>
  public virtual bool clearSavedInkForOwnerRange(int firstOwnerIndex, int endOwnerIndex, bool insideRange) {
    bool ret = PowerPointMidPINVOKE.InkEditor_clearSavedInkForOwnerRange(swigCPtr, firstOwnerIndex, endOwnerIndex, insideRange);
    return ret;
  }

  public virtual bool clearInk() {
    bool ret = PowerPointMidPINVOKE.InkEditor_clearInk(swigCPtr);
    return ret;
  }

  /// <summary>
  /// eraserType crosses as its int value, and eraserDiameter is passed unscaled.
  /// </summary>
  public virtual void beginInkErasing(int ownerIndex, EraserType eraserType, float eraserDiameter, TouchPoint startPoint) {
    PowerPointMidPINVOKE.InkEditor_beginInkErasing(swigCPtr, ownerIndex, (int)eraserType, eraserDiameter, TouchPoint.getCPtr(startPoint));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// invalidatedRect is passed as the handle of the caller's own RectF, not as a managed copy. The
  /// overload below, without the rectangle, uses a separate native entry point.
  /// </summary>
  public virtual bool eraseInk(TouchPoint point, RectF invalidatedRect) {
    bool ret = PowerPointMidPINVOKE.InkEditor_eraseInk__SWIG_0(swigCPtr, TouchPoint.getCPtr(point), RectF.getCPtr(invalidatedRect));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual bool eraseInk(TouchPoint point) {
    bool ret = PowerPointMidPINVOKE.InkEditor_eraseInk__SWIG_1(swigCPtr, TouchPoint.getCPtr(point));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual bool endInkErasing() {
    bool ret = PowerPointMidPINVOKE.InkEditor_endInkErasing(swigCPtr);
    return ret;
  }

  public virtual bool isErasingInk() {
    bool ret = PowerPointMidPINVOKE.InkEditor_isErasingInk(swigCPtr);
    return ret;
  }

}

}
