namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's 3x3 transform matrix, handed between the wrappers and their callers: only the members that they use.
/// </summary>
public class Matrix3 : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Matrix3(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Matrix3 obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Matrix3() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_Matrix3(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
  public Matrix3() : this(CommonDotNetBEPINVOKE.new_Matrix3(), true) {
  }

  public bool invert() {
    bool ret = CommonDotNetBEPINVOKE.Matrix3_invert(swigCPtr);
    return ret;
  }

  public void mapPointF(PointF point) {
    CommonDotNetBEPINVOKE.Matrix3_mapPointF(swigCPtr, PointF.getCPtr(point));
  }

  public float getScaleX() {
    float ret = CommonDotNetBEPINVOKE.Matrix3_getScaleX(swigCPtr);
    return ret;
  }

  public float getScaleY() {
    float ret = CommonDotNetBEPINVOKE.Matrix3_getScaleY(swigCPtr);
    return ret;
  }

  public float getSkewX() {
    float ret = CommonDotNetBEPINVOKE.Matrix3_getSkewX(swigCPtr);
    return ret;
  }

  public float getSkewY() {
    float ret = CommonDotNetBEPINVOKE.Matrix3_getSkewY(swigCPtr);
    return ret;
  }

  public bool mapRect(RectF rect) {
    bool ret = CommonDotNetBEPINVOKE.Matrix3_mapRect(swigCPtr, RectF.getCPtr(rect));
    return ret;
  }

  public void setScaleTranslate(float scaleX, float scaleY, float translateX, float translateY) {
    CommonDotNetBEPINVOKE.Matrix3_setScaleTranslate(swigCPtr, scaleX, scaleY, translateX, translateY);
  }
}

}
