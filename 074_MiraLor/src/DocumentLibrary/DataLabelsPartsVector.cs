namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's std::vector of data label parts, as SWIG wraps it: only the members that its callers use.
/// </summary>
public class DataLabelsPartsVector : IDisposable, System.Collections.Generic.IEnumerable<DataLabelParts> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public DataLabelsPartsVector(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(DataLabelsPartsVector obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~DataLabelsPartsVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_DataLabelsPartsVector(swigCPtr);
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

  public DataLabelParts this[int index] {
    get {
      return getitem(index);
    }
  }

  public System.Collections.Generic.IEnumerator<DataLabelParts> GetEnumerator() {
    for (int i = 0; i < Count; i++) {
      yield return this[i];
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }

  public uint size() {
    uint ret = CommonDotNetBEPINVOKE.DataLabelsPartsVector_size(swigCPtr);
    return ret;
  }

  private DataLabelParts getitem(int index) {
    DataLabelParts ret = (DataLabelParts)CommonDotNetBEPINVOKE.DataLabelsPartsVector_getitem(swigCPtr, index);
    return ret;
  }
}

}
