/*
 * Holds a native shape-types object and converts between shape-type names and ShapeType values by
 * calling into PowerPointMidPINVOKE. The public constructor makes a native object that this
 * wrapper owns and must free; Dispose frees it at most once and clears the handle, and the
 * finalizer calls Dispose if the caller never did.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class DrawMlShapeTypes : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal DrawMlShapeTypes(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(DrawMlShapeTypes obj) {
    // A null wrapper becomes a zero handle, so native calls receive a null pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~DrawMlShapeTypes() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Ownership is cleared before the delete, so a later Dispose or finalizer run cannot
          // free the object again.
          swigCMemOwn = false;
          PowerPointMidPINVOKE.delete_DrawMlShapeTypes(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public static ShapeType fromName(string shapeType) {
    ShapeType ret = (ShapeType)PowerPointMidPINVOKE.DrawMlShapeTypes_fromName(shapeType);
    // Native errors are stored as pending and rethrown here as managed exceptions.
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static string toName(ShapeType value) {
    string ret = PowerPointMidPINVOKE.DrawMlShapeTypes_toName((int)value);
    return ret;
  }

  public DrawMlShapeTypes() : this(PowerPointMidPINVOKE.new_DrawMlShapeTypes(), true) {
  }

}

}
