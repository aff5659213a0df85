namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's std::vector<DataLabelPosition>, as SWIG wraps it: only the members that its callers use.
/// </summary>
public class DataLabelsPositionsVector : IDisposable, System.Collections.Generic.IEnumerable<DataLabelPosition> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public DataLabelsPositionsVector(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(DataLabelsPositionsVector obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~DataLabelsPositionsVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_DataLabelsPositionsVector(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public int Count {
    get {
      return (int)size();
    }
  }

  public DataLabelPosition this[int index] {
    get {
      return getitem(index);
    }
  }

  public System.Collections.Generic.IEnumerator<DataLabelPosition> GetEnumerator() {
    for (int i = 0; i < Count; i++) {
      yield return this[i];
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }

  public uint size() {
    uint ret = CommonDotNetBEPINVOKE.DataLabelsPositionsVector_size(swigCPtr);
    return ret;
  }

  private DataLabelPosition getitem(int index) {
    DataLabelPosition ret = (DataLabelPosition)CommonDotNetBEPINVOKE.DataLabelsPositionsVector_getitem(swigCPtr, index);
    return ret;
  }
}

}
