/*
 * Wraps a native rectangle measured in twips and reached through a native pointer. Each
 * constructor and member forwards to a WordBEDotNetPINVOKE call, then throws any exception the
 * native side left pending. The ownership flag decides whether Dispose deletes the native object.
 * The origin and size getters return non-owning wrappers registered against this rectangle, while
 * center returns a wrapper that owns its result.
 */
namespace quarefen.wordbe {
  using System;
  using System.Runtime.InteropServices;
  
  public class TwipsRect : IDisposable {
    /// <summary>
    /// Native pointer for this rectangle; it is reset to zero once disposed.
    /// </summary>
    private HandleRef swigCPtr;
    /// <summary>
    /// When true, this wrapper deletes the native object on Dispose.
    /// </summary>
    protected Boolean swigCMemOwn;

    internal TwipsRect(IntPtr cPtr, Boolean cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    /// <summary>
    /// A null wrapper maps to a zero handle, so native calls receive a null pointer instead of the
    /// code throwing a NullReferenceException.
    /// </summary>
    internal static HandleRef getCPtr(TwipsRect obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Finalizer path that runs when Dispose was never called.
    /// </summary>
    ~TwipsRect() {
      Dispose();
    }

    public virtual void Dispose() {
      // The lock and the zero-handle check make a repeated Dispose harmless: after the first call,
      // only SuppressFinalize runs.
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            // The flag is cleared before the delete, so no later call can delete the same object
            // twice.
            swigCMemOwn = false;
            WordBEDotNetPINVOKE.delete_TwipsRect(swigCPtr);
          }
          // The handle is cleared even for a borrowed object, so this wrapper stops pointing at
          // memory it never owned.
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        GC.SuppressFinalize(this);
      }
    }

  public enum edge_type {
    min_x_edge = 0,
    min_y_edge = 1,
    max_x_edge = 2,
    max_y_edge = 3
  }

  /// <summary>
  /// Every public constructor passes ownership true, so the new native rectangle is deleted through
  /// this wrapper.
  /// </summary>
  public TwipsRect(SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t left, SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t top, SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t width, SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t height) : this(WordBEDotNetPINVOKE.new_TwipsRect__SWIG_0(SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t.getCPtr(left), SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t.getCPtr(top), SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t.getCPtr(width), SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t.getCPtr(height)), true) {
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  public TwipsRect(TwipsPoint o, TwipsSize s) : this(WordBEDotNetPINVOKE.new_TwipsRect__SWIG_1(TwipsPoint.getCPtr(o), TwipsSize.getCPtr(s)), true) {
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  public TwipsRect() : this(WordBEDotNetPINVOKE.new_TwipsRect__SWIG_2(), true) {
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  public TwipsRect(TwipsRect other) : this(WordBEDotNetPINVOKE.new_TwipsRect__SWIG_3(TwipsRect.getCPtr(other)), true) {
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The contents are exchanged in native code, and each wrapper keeps its own pointer.
  /// </summary>
  public void swap(TwipsRect other) {
    WordBEDotNetPINVOKE.TwipsRect_swap(swigCPtr, TwipsRect.getCPtr(other));
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
  }

  public TwipsPoint origin {
    set {
      // A null value reaches native code as a zero pointer, because getCPtr maps null that way.
      WordBEDotNetPINVOKE.TwipsRect_origin_set(swigCPtr, TwipsPoint.getCPtr(value));
      if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      IntPtr cPtr = WordBEDotNetPINVOKE.TwipsRect_origin_get(swigCPtr);
      // The returned point is created with ownership false, so disposing it never deletes native
      // memory; it is registered with this rectangle through SwigKeepOwnerAlive.
      TwipsPoint ret = (cPtr == IntPtr.Zero) ? null : new TwipsPoint(cPtr, false);
      if (ret != null) DocumentLibrary.CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
      if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public TwipsSize size {
    set {
      WordBEDotNetPINVOKE.TwipsRect_size_set(swigCPtr, TwipsSize.getCPtr(value));
      if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      IntPtr cPtr = WordBEDotNetPINVOKE.TwipsRect_size_get(swigCPtr);
      TwipsSize ret = (cPtr == IntPtr.Zero) ? null : new TwipsSize(cPtr, false);
      if (ret != null) DocumentLibrary.CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
      if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public TwipsPoint center() {
    // The center point is wrapped with ownership true, so the caller's wrapper deletes it.
    TwipsPoint ret = new TwipsPoint(WordBEDotNetPINVOKE.TwipsRect_center(swigCPtr), true);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
