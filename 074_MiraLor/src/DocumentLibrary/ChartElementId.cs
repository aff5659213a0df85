/*
 * Wraps a native chart-element identifier behind a handle. Each method forwards the stored pointer
 * to a CommonDotNetBEPINVOKE entry point and converts the result back to a managed type. The
 * public constructors create a native object and take ownership of it, so Dispose or the finalizer
 * deletes it once. The IntPtr constructor wraps an existing pointer with or without ownership.
 * getElement and getElementSelectionInfo resolve the identifier against a chart shape and return
 * new owning wrappers, and SelectedChartElement values cross the boundary as plain ints.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class ChartElementId : IDisposable {
  /// <summary>
  /// Native pointer held as a HandleRef, which keeps this wrapper reachable for the length of each
  /// native call; it becomes a zero handle once disposed.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object; it is cleared before the delete so a
  /// repeated Dispose cannot free the object twice.
  /// </summary>
  protected bool swigCMemOwn;

  public ChartElementId(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ChartElementId obj) {
    // A null wrapper maps to a zero handle, so callers such as isEqual can pass null straight
    // through to the native side.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ChartElementId() {
    Dispose();
  }

  public virtual void Dispose() {
    // Reached both from the finalizer and from explicit calls; the lock and the handle check turn
    // any later call into a no-op apart from SuppressFinalize.
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_ChartElementId(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public ChartElementId() : this(CommonDotNetBEPINVOKE.new_ChartElementId__SWIG_0(), true) {
  }

  public ChartElementId(SelectedChartElement chartElementType) : this(CommonDotNetBEPINVOKE.new_ChartElementId__SWIG_1((int)chartElementType), true) {
  }

  public ChartElementId(SelectedChartElement chartElementType, uint index) : this(CommonDotNetBEPINVOKE.new_ChartElementId__SWIG_2((int)chartElementType, index), true) {
  }

  public ChartElementId(SelectedChartElement chartElementType, uint index, uint secondaryIndex) : this(CommonDotNetBEPINVOKE.new_ChartElementId__SWIG_3((int)chartElementType, index, secondaryIndex), true) {
  }

  public SWIGTYPE_p_quarefen__shapes__ShapeBase getElement(SWIGTYPE_p_quarefen__charts__ChartShape chartShape) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ChartElementId_getElement(swigCPtr, SWIGTYPE_p_quarefen__charts__ChartShape.getCPtr(chartShape));
    // A zero pointer means no element was resolved and yields null; any other pointer is wrapped
    // as owning, so the caller must dispose it.
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_quarefen__shapes__ShapeBase(cPtr, true);
  }

  public ElementSelectionInfo getElementSelectionInfo(SWIGTYPE_p_quarefen__charts__ChartShape chartShape) {
    // The result is always wrapped as owning, even if the native call returns a zero pointer.
    ElementSelectionInfo ret = new ElementSelectionInfo(CommonDotNetBEPINVOKE.ChartElementId_getElementSelectionInfo(swigCPtr, SWIGTYPE_p_quarefen__charts__ChartShape.getCPtr(chartShape)), true);
    return ret;
  }

  public bool isResizeable() {
    return CommonDotNetBEPINVOKE.ChartElementId_isResizeable(swigCPtr);
  }

  public bool isMovable() {
    return CommonDotNetBEPINVOKE.ChartElementId_isMovable(swigCPtr);
  }

  public bool valid() {
    return CommonDotNetBEPINVOKE.ChartElementId_valid(swigCPtr);
  }

  public bool typeIs(SelectedChartElement chartElement) {
    return CommonDotNetBEPINVOKE.ChartElementId_typeIs(swigCPtr, (int)chartElement);
  }

  public SelectedChartElement getType() {
    return (SelectedChartElement)CommonDotNetBEPINVOKE.ChartElementId_getType(swigCPtr);
  }

  public uint getIndex() {
    return CommonDotNetBEPINVOKE.ChartElementId_getIndex(swigCPtr);
  }

  public uint getSecondaryIndex() {
    return CommonDotNetBEPINVOKE.ChartElementId_getSecondaryIndex(swigCPtr);
  }

  public bool isEqual(ChartElementId other) {
    bool ret = CommonDotNetBEPINVOKE.ChartElementId_isEqual(swigCPtr, ChartElementId.getCPtr(other));
    // The native call can leave an exception pending instead of failing outright; it is rethrown
    // here before the comparison result is returned.
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void serialize(SWIGTYPE_p_quarefen__Serializer serializer) {
      CommonDotNetBEPINVOKE.ChartElementId_serialize(swigCPtr, SWIGTYPE_p_quarefen__Serializer.getCPtr(serializer));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void deserialize(SWIGTYPE_p_quarefen__Deserializer deserializer) {
      CommonDotNetBEPINVOKE.ChartElementId_deserialize(swigCPtr, SWIGTYPE_p_quarefen__Deserializer.getCPtr(deserializer));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Members cross the boundary as ints: Invalid is -1, Legend 0, PlotArea 1, and so on up to Chart
  /// at 28. A native value outside this list still casts in getType and gives an unnamed enum value
  /// rather than an error.
  /// </summary>
  public enum SelectedChartElement {
    Invalid = -1,
    Legend,
    PlotArea,
    Title,
    Serie,
    DataPoint,
    SurfaceDataPoint,
    LegendElement,
    Axis,
    AxisTitle,
    DisplayUnitsLabel,
    MajorGridline,
    MinorGridline,
    DataTable,
    Trendline,
    TrendlineEquation,
    DropLines,
    UpBarElement,
    DownBarElement,
    ErrorBars,
    HiLowLines,
    LeaderLines,
    SerieLines,
    SideWall,
    BackWall,
    Floor,
    SerieDataLabels,
    DataLabel,
    DataPointMarker,
    Chart 
  }

}

}
