/*
 * Wraps a native object held through a pointer: each property and method forwards to a call in
 * CommonDotNetBEPINVOKE and then rethrows any exception the native side left pending. An instance
 * comes either from an existing pointer with an ownership flag or from the parameterless
 * constructor, which creates and owns a new native object. Dispose, called directly or by the
 * finalizer, deletes the native object only when it is owned, then zeroes the stored handle.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class ShapeHyperlink : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object on Dispose; wrappers built with false
  /// leave deletion elsewhere.
  /// </summary>
  protected bool swigCMemOwn;

  public ShapeHyperlink(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ShapeHyperlink obj) {
    // A null wrapper maps to a zero handle, so native calls receive a null pointer rather than the
    // access throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ShapeHyperlink() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // The flag is cleared before deletion so a repeated Dispose cannot delete the same
          // native object again.
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_ShapeHyperlink(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // After an explicit Dispose, the finalizer will not run Dispose a second time.
      GC.SuppressFinalize(this);
    }
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t _click { set {
    CommonDotNetBEPINVOKE.ShapeHyperlink__click_set(swigCPtr, SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t.getCPtr(value));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  } 
    get {
      // Wrapped with ownership false, so disposing the returned object never deletes the value
      // held by this one.
      SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t ret = new SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t(CommonDotNetBEPINVOKE.ShapeHyperlink__click_get(swigCPtr), false);
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
      CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
      return ret;
    } 
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t _hover { set {
    CommonDotNetBEPINVOKE.ShapeHyperlink__hover_set(swigCPtr, SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t.getCPtr(value));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  } 
    get {
      SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t ret = new SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t(CommonDotNetBEPINVOKE.ShapeHyperlink__hover_get(swigCPtr), false);
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
      CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
      return ret;
    } 
  }

  public bool empty() {
    bool ret = CommonDotNetBEPINVOKE.ShapeHyperlink_empty(swigCPtr);
    return ret;
  }

  public void serialize(SWIGTYPE_p_quarefen__Serializer serializer) {
    CommonDotNetBEPINVOKE.ShapeHyperlink_serialize(swigCPtr, SWIGTYPE_p_quarefen__Serializer.getCPtr(serializer));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void deserialize(SWIGTYPE_p_quarefen__Deserializer deserializer) {
    CommonDotNetBEPINVOKE.ShapeHyperlink_deserialize(swigCPtr, SWIGTYPE_p_quarefen__Deserializer.getCPtr(deserializer));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Passes true, so this wrapper deletes the native object it just created when disposed.
  /// </summary>
  public ShapeHyperlink() : this(CommonDotNetBEPINVOKE.new_ShapeHyperlink(), true) {
  }

}

}
