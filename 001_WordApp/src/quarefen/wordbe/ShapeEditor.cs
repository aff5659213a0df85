/*
 * Wraps a native shape editor and forwards each call through WordBEDotNetPINVOKE with swigCPtr,
 * then rethrows any exception the native side left pending. The base class gets an upcast pointer
 * that it owns, while this class keeps its own pointer and a separate ownership flag. Dispose
 * frees the native object at most once, clears the handle and then disposes the base.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {

public class ShapeEditor : GraphicPropertiesEditor {
  private HandleRef swigCPtr;
  /// <summary>
  /// Tracks whether this wrapper must delete the native ShapeEditor; it is separate from the
  /// ownership flag kept by the base.
  /// </summary>
  private bool swigCMemOwnDerived;

  /// <summary>
  /// The base is always given ownership of the upcast pointer, whatever cMemoryOwn says.
  /// </summary>
  internal ShapeEditor(IntPtr cPtr, bool cMemoryOwn) : base(WordBEDotNetPINVOKE.ShapeEditor_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ShapeEditor obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ShapeEditor() {
    Dispose();
  }

  override public void Dispose() {
    // The lock together with the zero-handle check makes repeated or concurrent calls skip the
    // native delete.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          // Cleared before the delete so that the delete is never attempted a second time.
          swigCMemOwnDerived = false;
          WordBEDotNetPINVOKE.delete_ShapeEditor(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // Called here so that an explicit Dispose also prevents the finalizer from running later.
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public ShapeEditor(EditorView editorView, bool continuesEditGraphic) : this(WordBEDotNetPINVOKE.new_ShapeEditor(EditorView.getCPtr(editorView), continuesEditGraphic), true) {
    // Native errors are stored rather than thrown across the boundary, so every call checks for
    // them and rethrows them here.
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  public int getSelectedGraphicHandlesCount() {
    int ret = WordBEDotNetPINVOKE.ShapeEditor_getSelectedGraphicHandlesCount(swigCPtr);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public MswFloatPoint getSelectedGraphicHandlerPosByIdx(int handlerIdx, float graphichViewHeight, float graphicViewWidth) {
    // The returned point owns its native memory (true), so disposing it frees that memory.
    MswFloatPoint ret = new MswFloatPoint(WordBEDotNetPINVOKE.ShapeEditor_getSelectedGraphicHandlerPosByIdx(swigCPtr, handlerIdx, graphichViewHeight, graphicViewWidth), true);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void dragHandleStarted(int handlesIdx) {
    WordBEDotNetPINVOKE.ShapeEditor_dragHandleStarted(swigCPtr, handlesIdx);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  public void updateHandlePosition(int handlerIdx, float x, float y, float graphichViewHeight, float graphicViewWidth) {
    WordBEDotNetPINVOKE.ShapeEditor_updateHandlePosition(swigCPtr, handlerIdx, x, y, graphichViewHeight, graphicViewWidth);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  public void onAdjustmentChanged(bool moving, float graphichViewHeight, float graphicViewWidth) {
    WordBEDotNetPINVOKE.ShapeEditor_onAdjustmentChanged(swigCPtr, moving, graphichViewHeight, graphicViewWidth);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  public DrawPathVector getPaths(int width, int height) {
    DrawPathVector ret = new DrawPathVector(WordBEDotNetPINVOKE.ShapeEditor_getPaths__SWIG_0(swigCPtr, width, height), true);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Static form that takes a graphic pointer instead of this editor; its sizes are named widthTw
  /// and heightTw.
  /// </summary>
  public static DrawPathVector getPaths(SWIGTYPE_p_boost__shared_ptrT_quarefen__VectorGraphic_t vGr, int widthTw, int heightTw) {
    DrawPathVector ret = new DrawPathVector(WordBEDotNetPINVOKE.ShapeEditor_getPaths__SWIG_1(SWIGTYPE_p_boost__shared_ptrT_quarefen__VectorGraphic_t.getCPtr(vGr), widthTw, heightTw), true);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
