namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Managed view over a native vector of int (slide indexes, chart style ids, font sizes): only the members that the
/// wrappers and their callers use.
/// </summary>
public class IntVector : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public IntVector(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(IntVector obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~IntVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_IntVector(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public IntVector() : this(CommonDotNetBEPINVOKE.new_IntVector__SWIG_0(), true) {
  }

  public void Add(int x) {
    CommonDotNetBEPINVOKE.IntVector_Add(swigCPtr, x);
  }

  public int this[int index]  {
    get {
      return getitem(index);
    }
  }

  private int getitem(int index) {
    int ret = CommonDotNetBEPINVOKE.IntVector_getitem(swigCPtr, index);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}

}
