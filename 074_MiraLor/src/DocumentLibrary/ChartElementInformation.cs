/*
 * Wraps a native record that describes one chart element: its selectable type, its ChartElementId
 * and, depending on the constructor, data-point details, an orientation or an axis. Each
 * constructor builds the native object and takes ownership of it. It then checks for an exception
 * left pending by the native side and throws it before the new object can be used. The queries
 * forward the handle and cast the returned ints back to the nested enums. getChartElementId
 * returns a new owning ChartElementId, which the caller must dispose separately from this object.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class ChartElementInformation : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// When true, Dispose deletes the native record; it is set by the constructor that receives the
  /// pointer.
  /// </summary>
  protected bool swigCMemOwn;

  public ChartElementInformation(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ChartElementInformation obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ChartElementInformation() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      // Deletes the native record only when it is owned, then zeroes the handle, so any later call
      // passes a zero pointer to the native side.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_ChartElementInformation(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// The id is passed as a raw handle, so a null arg1 reaches the native side as a zero pointer;
  /// arg0 is sent as its int value.
  /// </summary>
  public ChartElementInformation(SelectableElementType arg0, ChartElementId arg1) : this(CommonDotNetBEPINVOKE.new_ChartElementInformation__SWIG_0((int)arg0, ChartElementId.getCPtr(arg1)), true) {
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The data-point details are passed by handle, not copied here; a null arg2 becomes a zero
  /// pointer.
  /// </summary>
  public ChartElementInformation(SelectableElementType arg0, ChartElementId arg1, DataPointInformation arg2) : this(CommonDotNetBEPINVOKE.new_ChartElementInformation__SWIG_1((int)arg0, ChartElementId.getCPtr(arg1), DataPointInformation.getCPtr(arg2)), true) {
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The orientation is sent as an int: Horizontal 0, Vertical 1, Depth 2, Invalid -1.
  /// </summary>
  public ChartElementInformation(SelectableElementType arg0, ChartElementId arg1, Orientation arg2) : this(CommonDotNetBEPINVOKE.new_ChartElementInformation__SWIG_2((int)arg0, ChartElementId.getCPtr(arg1), (int)arg2), true) {
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public ChartElementInformation(SelectableElementType arg0, ChartElementId arg1, SWIGTYPE_p_quarefen__charts__Axis arg2) : this(CommonDotNetBEPINVOKE.new_ChartElementInformation__SWIG_3((int)arg0, ChartElementId.getCPtr(arg1), SWIGTYPE_p_quarefen__charts__Axis.getCPtr(arg2)), true) {
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public string toString() {
    return CommonDotNetBEPINVOKE.ChartElementInformation_toString(swigCPtr);
  }

  public bool hasSerieIndex() {
    return CommonDotNetBEPINVOKE.ChartElementInformation_hasSerieIndex(swigCPtr);
  }

  public bool hasChartIndex() {
    return CommonDotNetBEPINVOKE.ChartElementInformation_hasChartIndex(swigCPtr);
  }

  public bool isAxisRelatedElement() {
    return CommonDotNetBEPINVOKE.ChartElementInformation_isAxisRelatedElement(swigCPtr);
  }

  public uint getSerieIndex() {
    return CommonDotNetBEPINVOKE.ChartElementInformation_getSerieIndex(swigCPtr);
  }

  public uint getChartIndex() {
    return CommonDotNetBEPINVOKE.ChartElementInformation_getChartIndex(swigCPtr);
  }

  public uint getTrendlineIndex() {
    return CommonDotNetBEPINVOKE.ChartElementInformation_getTrendlineIndex(swigCPtr);
  }

  public uint getErrorBarsIndex() {
    return CommonDotNetBEPINVOKE.ChartElementInformation_getErrorBarsIndex(swigCPtr);
  }

  public uint getDataPointIndex() {
    return CommonDotNetBEPINVOKE.ChartElementInformation_getDataPointIndex(swigCPtr);
  }

  public bool isYErrorBar() {
    return CommonDotNetBEPINVOKE.ChartElementInformation_isYErrorBar(swigCPtr);
  }

  public bool isXErrorBar() {
    return CommonDotNetBEPINVOKE.ChartElementInformation_isXErrorBar(swigCPtr);
  }

  public ChartElementId getChartElementId() {
    // The result is wrapped with ownership true, so each call gives a separate wrapper whose
    // Dispose deletes the pointer returned by that call.
    ChartElementId ret = new ChartElementId(CommonDotNetBEPINVOKE.ChartElementInformation_getChartElementId(swigCPtr), true);
    return ret;
  }

  public SelectableElementType getElementType() {
    return (SelectableElementType)CommonDotNetBEPINVOKE.ChartElementInformation_getElementType(swigCPtr);
  }

  public Orientation getOrientation() {
    return (Orientation)CommonDotNetBEPINVOKE.ChartElementInformation_getOrientation(swigCPtr);
  }

  public AxisType getAxisType() {
    return (AxisType)CommonDotNetBEPINVOKE.ChartElementInformation_getAxisType(swigCPtr);
  }

  public AxisOrder getAxisOrder() {
    return (AxisOrder)CommonDotNetBEPINVOKE.ChartElementInformation_getAxisOrder(swigCPtr);
  }

  /// <summary>
  /// All three nested enums reserve -1 for Invalid and number the rest from 0, matching the int
  /// casts in the getters above. For example, a native axis type of 2 reads back as Category, and
  /// an axis order of 1 reads back as Secondary.
  /// </summary>
  public enum Orientation {
    Invalid = -1,
    Horizontal,
    Vertical,
    Depth 
  }

  public enum AxisType {
    Invalid = -1,
    Value,
    Date,
    Category,
    Serie 
  }

  public enum AxisOrder {
    Invalid = -1,
    Primary,
    Secondary 
  }

}

}
