namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's RectF (a rectangle of floats), handed between the wrappers and their callers: only the members that they use.
/// </summary>
public class RectF : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public RectF(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(RectF obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~RectF() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_RectF(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
  public float left {
    set {
      CommonDotNetBEPINVOKE.RectF_left_set(swigCPtr, value);
    }
    get {
      float ret = CommonDotNetBEPINVOKE.RectF_left_get(swigCPtr);
      return ret;
    }
  }

  public float top {
    set {
      CommonDotNetBEPINVOKE.RectF_top_set(swigCPtr, value);
    }
    get {
      float ret = CommonDotNetBEPINVOKE.RectF_top_get(swigCPtr);
      return ret;
    }
  }

  public float right {
    set {
      CommonDotNetBEPINVOKE.RectF_right_set(swigCPtr, value);
    }
    get {
      float ret = CommonDotNetBEPINVOKE.RectF_right_get(swigCPtr);
      return ret;
    }
  }

  public float bottom {
    set {
      CommonDotNetBEPINVOKE.RectF_bottom_set(swigCPtr, value);
    }
    get {
      float ret = CommonDotNetBEPINVOKE.RectF_bottom_get(swigCPtr);
      return ret;
    }
  }

  public RectF() : this(CommonDotNetBEPINVOKE.new_RectF__SWIG_0(), true) {
  }

  public RectF(float left, float top, float right, float bottom) : this(CommonDotNetBEPINVOKE.new_RectF__SWIG_1(left, top, right, bottom), true) {
  }

  public RectF(PointF leftTop, PointF rightBottom) : this(CommonDotNetBEPINVOKE.new_RectF__SWIG_2(PointF.getCPtr(leftTop), PointF.getCPtr(rightBottom)), true) {
  }

  public float width() {
    float ret = CommonDotNetBEPINVOKE.RectF_width(swigCPtr);
    return ret;
  }

  public float height() {
    float ret = CommonDotNetBEPINVOKE.RectF_height(swigCPtr);
    return ret;
  }

  public float centerX() {
    float ret = CommonDotNetBEPINVOKE.RectF_centerX(swigCPtr);
    return ret;
  }

  public PointF leftTop() {
    PointF ret = new PointF(CommonDotNetBEPINVOKE.RectF_leftTop(swigCPtr), true);
    return ret;
  }

  public PointF rightBottom() {
    PointF ret = new PointF(CommonDotNetBEPINVOKE.RectF_rightBottom(swigCPtr), true);
    return ret;
  }

  public bool contains(float x, float y) {
    bool ret = CommonDotNetBEPINVOKE.RectF_contains(swigCPtr, x, y);
    return ret;
  }
}

}
