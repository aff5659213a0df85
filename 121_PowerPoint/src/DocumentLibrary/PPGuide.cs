/*
 * Wraps a native guide described by four float coordinates X1, Y1, X2 and Y2 and a PPGuideType.
 * The properties read and write the native fields on every access. Both public constructors create
 * a native guide that this wrapper owns and deletes. The pointer constructor can also wrap a guide
 * held by someone else, such as an element of PPGuideVector.
 */
namespace DocumentLibrary {
using System;
using System.Runtime.InteropServices;

public class PPGuide : global::System.IDisposable {
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public PPGuide(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null guide becomes a zero handle, so passing null to a vector operation sends a null
  /// pointer.
  /// </summary>
  public static global::System.Runtime.InteropServices.HandleRef getCPtr(PPGuide obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~PPGuide() {
    Dispose();
  }

  /// <summary>
  /// Deletes only when owned. A guide obtained from PPGuideVector's indexer does not own its
  /// element, so disposing it leaves that element in the vector.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PowerPointMidPINVOKE.delete_PPGuide(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      global::System.GC.SuppressFinalize(this);
    }
  }

  public PPGuide() : this(PowerPointMidPINVOKE.new_PPGuide__SWIG_0(), true) {
  }

  public PPGuide(float x1, float y1, float x2, float y2, PPGuideType guideType) : this(PowerPointMidPINVOKE.new_PPGuide__SWIG_1(x1, y1, x2, y2, (int)guideType), true) {
  }

  /// <summary>
  /// No value is cached. Each get and set crosses to native code, so two reads can differ if native
  /// code changed the field between them.
  /// </summary>
  public float X1 {
    set {
      PowerPointMidPINVOKE.PPGuide_X1_set(swigCPtr, value);
    } 
    get {
      float ret = PowerPointMidPINVOKE.PPGuide_X1_get(swigCPtr);
      return ret;
    } 
  }

  public float Y1 {
    set {
      PowerPointMidPINVOKE.PPGuide_Y1_set(swigCPtr, value);
    } 
    get {
      float ret = PowerPointMidPINVOKE.PPGuide_Y1_get(swigCPtr);
      return ret;
    } 
  }

  public float X2 {
    set {
      PowerPointMidPINVOKE.PPGuide_X2_set(swigCPtr, value);
    } 
    get {
      float ret = PowerPointMidPINVOKE.PPGuide_X2_get(swigCPtr);
      return ret;
    } 
  }

  public float Y2 {
    set {
      PowerPointMidPINVOKE.PPGuide_Y2_set(swigCPtr, value);
    } 
    get {
      float ret = PowerPointMidPINVOKE.PPGuide_Y2_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// The getter casts the native int back to PPGuideType without validation, so an int with no
  /// named member comes back as that raw value.
  /// </summary>
  public PPGuideType type {
    set {
      PowerPointMidPINVOKE.PPGuide_type_set(swigCPtr, (int)value);
    } 
    get {
      PPGuideType ret = (PPGuideType)PowerPointMidPINVOKE.PPGuide_type_get(swigCPtr);
      return ret;
    } 
  }

}

}
