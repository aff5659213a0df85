/*
 * Exposes the native selection geometry of a chart element: a vector of frames, a vector of marker
 * points, and an in-place transform by a Matrix3. ChartElementId.getElementSelectionInfo returns
 * owning instances of this class. The parameterless constructor creates a new owning instance.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class ElementSelectionInfo : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ElementSelectionInfo(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ElementSelectionInfo obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ElementSelectionInfo() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_ElementSelectionInfo(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public RectFVector _frames {
    set {
      // A null vector is passed as a zero handle to the native setter.
      CommonDotNetBEPINVOKE.ElementSelectionInfo__frames_set(swigCPtr, RectFVector.getCPtr(value));
    } 
    get {
      IntPtr cPtr = CommonDotNetBEPINVOKE.ElementSelectionInfo__frames_get(swigCPtr);
      // Null on a zero pointer; otherwise the vector is wrapped with ownership false, so the field
      // stays owned by this record. It is handed to SwigKeepOwnerAlive together with this object.
      RectFVector ret = (cPtr == IntPtr.Zero) ? null : new RectFVector(cPtr, false);
      CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
      return ret;
    } 
  }

  public PointFVector _markers {
    set {
      CommonDotNetBEPINVOKE.ElementSelectionInfo__markers_set(swigCPtr, PointFVector.getCPtr(value));
    } 
    get {
      IntPtr cPtr = CommonDotNetBEPINVOKE.ElementSelectionInfo__markers_get(swigCPtr);
      // The markers follow the same pattern as frames: a non-owning wrapper, or null on a zero
      // pointer.
      PointFVector ret = (cPtr == IntPtr.Zero) ? null : new PointFVector(cPtr, false);
      CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
      return ret;
    } 
  }

  public void transform(Matrix3 matrix) {
      CommonDotNetBEPINVOKE.ElementSelectionInfo_transform(swigCPtr, Matrix3.getCPtr(matrix));
    // The transform changes the native geometry in place; an exception left pending by the native
    // side is thrown here.
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public ElementSelectionInfo() : this(CommonDotNetBEPINVOKE.new_ElementSelectionInfo(), true) {
  }

}

}
