namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's PointF, handed between the wrappers and their callers: only the members that they use.
/// </summary>
public class PointF : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public PointF(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(PointF obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~PointF() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_PointF(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public float x {
    set {
      CommonDotNetBEPINVOKE.PointF_x_set(swigCPtr, value);
    }
    get {
      float ret = CommonDotNetBEPINVOKE.PointF_x_get(swigCPtr);
      return ret;
    }
  }

  public float y {
    set {
      CommonDotNetBEPINVOKE.PointF_y_set(swigCPtr, value);
    }
    get {
      float ret = CommonDotNetBEPINVOKE.PointF_y_get(swigCPtr);
      return ret;
    }
  }
  public PointF() : this(CommonDotNetBEPINVOKE.new_PointF__SWIG_0(), true) {
  }

  public PointF(float x, float y) : this(CommonDotNetBEPINVOKE.new_PointF__SWIG_1(x, y), true) {
  }

  public static implicit operator PointF(System.Windows.Point point) {
    return new PointF((float)point.X, (float)point.Y);
  }

  public static explicit operator System.Windows.Point(PointF point) {
    return new System.Windows.Point(point.x, point.y);
  }
}

}
