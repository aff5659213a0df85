/*
 * Holds three text fields of a native data-point record (value, category and bubbleSize), which a
 * ChartElementInformation constructor can take. Each property getter or setter is one native call
 * followed by a check for an exception left pending by the native side. The parameterless
 * constructor creates and owns the native record, and Dispose deletes it.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class DataPointInformation : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// Controls whether Dispose deletes the native record; instances built with the parameterless
  /// constructor always own theirs.
  /// </summary>
  protected bool swigCMemOwn;

  public DataPointInformation(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(DataPointInformation obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~DataPointInformation() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_DataPointInformation(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string value {
    set {
      // The string goes straight to the native setter. Any exception that call leaves pending is
      // thrown on the next line, so an assignment to this property can throw.
      CommonDotNetBEPINVOKE.DataPointInformation_value_set(swigCPtr, value);
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      // The pending check runs before the string is returned, so a native failure throws instead
      // of yielding a partial value.
      string ret = CommonDotNetBEPINVOKE.DataPointInformation_value_get(swigCPtr);
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string category {
    set {
      // The same setter pattern applies to category: native call first, then the pending-exception
      // check.
      CommonDotNetBEPINVOKE.DataPointInformation_category_set(swigCPtr, value);
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = CommonDotNetBEPINVOKE.DataPointInformation_category_get(swigCPtr);
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string bubbleSize {
    set {
      CommonDotNetBEPINVOKE.DataPointInformation_bubbleSize_set(swigCPtr, value);
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = CommonDotNetBEPINVOKE.DataPointInformation_bubbleSize_get(swigCPtr);
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Takes ownership of the newly created native record, so disposing this wrapper frees it.
  /// </summary>
  public DataPointInformation() : this(CommonDotNetBEPINVOKE.new_DataPointInformation(), true) {
  }

}

}
