/*
 * Wraps one native chart editor object in a managed class. Each chart method passes the stored
 * native handle and its arguments to a static entry point on CommonDotNetBEPINVOKE, then converts
 * what comes back. Enums cross as int, while bools, numbers and strings pass directly. Native
 * object results are wrapped in managed classes whose second constructor argument marks whether
 * the wrapper owns the native memory. Methods that pass a string, a wrapped object or a callback
 * check a pending-exception slot right after the call and rethrow what they find. The only state
 * is the handle and its ownership flag, and Dispose or the finalizer releases them.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

/// <summary>
/// Keeps no managed copy of chart, axis, series or selection state. Every getter reads the native
/// editor when it is called, so a value read earlier can be out of date once a setter, a selection
/// change or a chart type change has run.
/// </summary>
public class IChartEditor : IDisposable {
  /// <summary>
  /// Native pointer paired with this wrapper. HandleRef keeps the wrapper from being garbage
  /// collected until a platform call that receives it has returned, so the finalizer cannot delete
  /// the native editor in the middle of a call. Dispose sets it to a zero handle.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// When true, Dispose deletes the native editor through delete_IChartEditor. Dispose clears it
  /// before that delete, so the delete runs at most once per wrapper. It is protected, so a derived
  /// wrapper can read or change it.
  /// </summary>
  protected bool swigCMemOwn;

  /// <summary>
  /// The ownership flag is stored before the handle. Nothing here checks cPtr: wrapping IntPtr.Zero
  /// gives an instance whose Dispose skips the delete and whose methods pass a zero handle to
  /// native code. Pass cMemoryOwn false when something else frees the native editor; with true,
  /// this wrapper's Dispose will delete it.
  /// </summary>
  public IChartEditor(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Other wrappers use this to pass an editor into native calls. A null editor does not throw: it
  /// maps to a HandleRef with IntPtr.Zero, so native code receives a null pointer. For a disposed
  /// editor it returns the zeroed handle that Dispose left behind.
  /// </summary>
  public static HandleRef getCPtr(IChartEditor obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs only when the wrapper was never disposed, because Dispose suppresses finalization. It
  /// then releases an owned native editor on the finalizer thread.
  /// </summary>
  ~IChartEditor() {
    Dispose();
  }

  /// <summary>
  /// Can be called repeatedly. The first call deletes an owned native editor and zeroes the handle;
  /// later calls find a zero handle and skip both steps. A non-owning wrapper has its handle zeroed
  /// but nothing deleted. It is virtual, so a derived wrapper can override it.
  /// </summary>
  public virtual void Dispose() {
    // The lock serializes an explicit Dispose against the finalizer or another thread. Without it,
    // two callers could both see a non-zero handle and both reach the native delete.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // The flag is cleared before the native delete. A wrapper whose handle was zeroed after
          // the delete can then no longer be read as owning memory that is already freed.
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_IChartEditor(swigCPtr);
        }
        // The handle is zeroed for owning and non-owning wrappers alike. Any method called after
        // Dispose therefore passes IntPtr.Zero to its native entry point, because nothing in this
        // class checks for disposal before forwarding.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // Runs on every Dispose, including repeated ones, so a disposed wrapper never reaches the
      // finalizer queue. Calling it again has no further effect.
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// A plain query that passes only the handle, so no pending-exception check follows.
  /// hasElementSelection below is a separate native query, and this class does not derive one
  /// answer from the other.
  /// </summary>
  public virtual bool hasChartSelection() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasChartSelection(swigCPtr);
    return ret;
  }

  public virtual bool hasElementSelection() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasElementSelection(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Sends the handle of the given id wrapper, taken through ChartElementId.getCPtr, rather than
  /// copying its fields. Because a wrapped object crosses the boundary, the pending-exception check
  /// follows.
  /// </summary>
  public virtual void selectChartElement(ChartElementId chartElementID) {
    CommonDotNetBEPINVOKE.IChartEditor_selectChartElement(swigCPtr, ChartElementId.getCPtr(chartElementID));
    // Checks whether the native call left an exception recorded and throws it here as a managed
    // exception. The same two steps follow each call below that passes a string, a wrapped object
    // or a callback.
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void clearElementSelection() {
    CommonDotNetBEPINVOKE.IChartEditor_clearElementSelection(swigCPtr);
  }

  /// <summary>
  /// The returned id is wrapped with ownership false, so this wrapper is not marked to free the
  /// native id. This differs from most object getters in this class, which pass true.
  /// </summary>
  public virtual ChartElementId getSelectedChartElementId() {
    ChartElementId ret = new ChartElementId(CommonDotNetBEPINVOKE.IChartEditor_getSelectedChartElementId(swigCPtr), false);
    return ret;
  }

  /// <summary>
  /// Passes only the handle. This result and hasElementSelection come from separate native calls,
  /// so a caller needing both must make both calls.
  /// </summary>
  public virtual bool doesSelectedElementExist() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_doesSelectedElementExist(swigCPtr);
    return ret;
  }

  public virtual bool isSelectedElementResizeable() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_isSelectedElementResizeable(swigCPtr);
    return ret;
  }

  public virtual bool isSelectedElementMovable() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_isSelectedElementMovable(swigCPtr);
    return ret;
  }

  /// <summary>
  /// x, y and tolerance go to native code unchanged as floats. Nothing here checks ranges, so a
  /// negative or zero tolerance is forwarded as is.
  /// </summary>
  public virtual bool selectedChartElementContainsPoint(float x, float y, float tolerance) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_selectedChartElementContainsPoint(swigCPtr, x, y, tolerance);
    return ret;
  }

  /// <summary>
  /// The bool result is stored first and returned only after the pending-exception check, so a
  /// recorded native error throws instead of returning that value.
  /// </summary>
  public virtual bool isSelectedChartElementParentOf(ChartElementId chartElementID) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_isSelectedChartElementParentOf(swigCPtr, ChartElementId.getCPtr(chartElementID));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Each call builds a new RectF wrapper marked as owning (true) around the pointer that native
  /// code returns. Two calls give two separate wrappers.
  /// </summary>
  public virtual RectF getSelectedElementFrame() {
    RectF ret = new RectF(CommonDotNetBEPINVOKE.IChartEditor_getSelectedElementFrame(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// Uses the same owning wrapping as getSelectedElementFrame, so each call yields its own
  /// ElementSelectionInfo instance.
  /// </summary>
  public virtual ElementSelectionInfo getElementSelectionInfo() {
    ElementSelectionInfo ret = new ElementSelectionInfo(CommonDotNetBEPINVOKE.IChartEditor_getElementSelectionInfo(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// The vector wrapper is marked as owning. Its contents are whatever the native editor reports at
  /// the moment of the call; later edits do not update an earlier result.
  /// </summary>
  public virtual SelectableElementsInformationVector getAllSelectableElementsInsideChart() {
    SelectableElementsInformationVector ret = new SelectableElementsInformationVector(CommonDotNetBEPINVOKE.IChartEditor_getAllSelectableElementsInsideChart(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// Looks up an element by id rather than through the current selection. The owning wrapper is
  /// built before the pending-exception check, so if an exception is thrown the wrapper is never
  /// returned to the caller.
  /// </summary>
  public virtual ChartElementInformation getChartElementInformation(ChartElementId id) {
    ChartElementInformation ret = new ChartElementInformation(CommonDotNetBEPINVOKE.IChartEditor_getChartElementInformation(swigCPtr, ChartElementId.getCPtr(id)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// A zero pointer from native code becomes null instead of a wrapper, so callers must check for
  /// null. A non-zero pointer is wrapped with ownership true.
  /// </summary>
  public virtual SWIGTYPE_p_quarefen__shapes__ShapeBase getSelectedChartElement() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.IChartEditor_getSelectedChartElement(swigCPtr);
    SWIGTYPE_p_quarefen__shapes__ShapeBase ret = (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_quarefen__shapes__ShapeBase(cPtr, true);
    return ret;
  }

  /// <summary>
  /// Uses the same null-or-owning wrapping as getSelectedChartElement. A zero pointer gives null.
  /// </summary>
  public virtual SWIGTYPE_p_quarefen__shapes__ShapeBase getModifiedChartElement() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.IChartEditor_getModifiedChartElement(swigCPtr);
    SWIGTYPE_p_quarefen__shapes__ShapeBase ret = (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_quarefen__shapes__ShapeBase(cPtr, true);
    return ret;
  }

  /// <summary>
  /// Also null for a zero pointer and owning otherwise. This and getModifiedChartElement read
  /// through separate native entry points, and each call gives a new wrapper.
  /// </summary>
  public virtual SWIGTYPE_p_quarefen__shapes__ShapeBase getOriginalChartElement() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.IChartEditor_getOriginalChartElement(swigCPtr);
    SWIGTYPE_p_quarefen__shapes__ShapeBase ret = (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_quarefen__shapes__ShapeBase(cPtr, true);
    return ret;
  }

  public virtual bool isSelectedChartEx() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_isSelectedChartEx(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Like isSelectedChartEx above, this forwards only the handle and returns the native bool with
  /// no exception check.
  /// </summary>
  public virtual bool isSelectedChart3D() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_isSelectedChart3D(swigCPtr);
    return ret;
  }

  /// <summary>
  /// hasTitle, removeTitle, getTitle and setTitle each make their own native call; this class keeps
  /// no title state between them.
  /// </summary>
  public virtual bool hasTitle() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasTitle(swigCPtr);
    return ret;
  }

  public virtual void removeTitle() {
    CommonDotNetBEPINVOKE.IChartEditor_removeTitle(swigCPtr);
  }

  /// <summary>
  /// Returns a new SerieFormula wrapper marked as owning on each call.
  /// </summary>
  public virtual SerieFormula getTitle() {
    SerieFormula ret = new SerieFormula(CommonDotNetBEPINVOKE.IChartEditor_getTitle(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// Only the formula's native handle is passed, read through SerieFormula.getCPtr at the time of
  /// the call. The argument's own ownership flag is not touched here. A recorded native error is
  /// rethrown afterwards.
  /// </summary>
  public virtual void setTitle(SerieFormula titleFla) {
    CommonDotNetBEPINVOKE.IChartEditor_setTitle(swigCPtr, SerieFormula.getCPtr(titleFla));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The native int is cast straight to LegendPosition with no range check. C# allows a value that
  /// matches no declared member, so a switch over the result needs a default branch.
  /// </summary>
  public virtual LegendPosition getLegendPosition() {
    LegendPosition ret = (LegendPosition)CommonDotNetBEPINVOKE.IChartEditor_getLegendPosition(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The enum is sent as its underlying int value.
  /// </summary>
  public virtual void setLegendPosition(LegendPosition position) {
    CommonDotNetBEPINVOKE.IChartEditor_setLegendPosition(swigCPtr, (int)position);
  }

  /// <summary>
  /// A capability query passing only the handle. This class does not consult it before
  /// addDataLabels or the data label setters.
  /// </summary>
  public virtual bool supportsDataLabels() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_supportsDataLabels(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Wrapped with ownership false, unlike most vectors returned here, so this wrapper is not marked
  /// to free the native vector.
  /// </summary>
  public virtual DataLabelsPositionsVector getAllowedDataLabelPositions() {
    DataLabelsPositionsVector ret = new DataLabelsPositionsVector(CommonDotNetBEPINVOKE.IChartEditor_getAllowedDataLabelPositions(swigCPtr), false);
    return ret;
  }

  /// <summary>
  /// Forwards only the handle. removeSelectedDataLabels further down is a separate native entry
  /// point.
  /// </summary>
  public virtual void removeDataLabels() {
    CommonDotNetBEPINVOKE.IChartEditor_removeDataLabels(swigCPtr);
  }

  /// <summary>
  /// The two addDataLabels overloads reach different native entry points, __SWIG_0 with a position
  /// and __SWIG_1 without one. The parameterless form sends no position at all.
  /// </summary>
  public virtual void addDataLabels(DataLabelPosition position) {
    CommonDotNetBEPINVOKE.IChartEditor_addDataLabels__SWIG_0(swigCPtr, (int)position);
  }

  public virtual void addDataLabels() {
    CommonDotNetBEPINVOKE.IChartEditor_addDataLabels__SWIG_1(swigCPtr);
  }

  /// <summary>
  /// Each setShow* setter here forwards one bool with no exception check, and getShowSeriesName and
  /// the other getShow* methods below read the values back through their own native calls.
  /// </summary>
  public virtual void setShowSeriesName(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setShowSeriesName(swigCPtr, show);
  }

  public virtual void setShowCategoryName(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setShowCategoryName(swigCPtr, show);
  }

  public virtual void setShowValue(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setShowValue(swigCPtr, show);
  }

  public virtual void setShowPercent(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setShowPercent(swigCPtr, show);
  }

  public virtual void setShowBubbleSize(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setShowBubbleSize(swigCPtr, show);
  }

  /// <summary>
  /// Unlike the bool setters above, this string setter is followed by the pending-exception check.
  /// </summary>
  public virtual void setSeparator(string separator) {
    CommonDotNetBEPINVOKE.IChartEditor_setSeparator(swigCPtr, separator);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual bool getShowSeriesName() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getShowSeriesName(swigCPtr);
    return ret;
  }

  public virtual bool getShowCategoryName() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getShowCategoryName(swigCPtr);
    return ret;
  }

  public virtual bool getShowValue() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getShowValue(swigCPtr);
    return ret;
  }

  public virtual bool getShowPercent() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getShowPercent(swigCPtr);
    return ret;
  }

  public virtual bool getShowBubbleSize() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getShowBubbleSize(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Returns the string as the interop layer converts it, with no exception check afterwards.
  /// </summary>
  public virtual string getSeparator() {
    string ret = CommonDotNetBEPINVOKE.IChartEditor_getSeparator(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Also wrapped with ownership false, like getAllowedDataLabelPositions.
  /// </summary>
  public virtual DataLabelsPartsVector getAllowedDataLabelParts() {
    DataLabelsPartsVector ret = new DataLabelsPartsVector(CommonDotNetBEPINVOKE.IChartEditor_getAllowedDataLabelParts(swigCPtr), false);
    return ret;
  }

  /// <summary>
  /// A selection-scoped query on its own native entry point; it is not combined here with
  /// supportsDataLabels.
  /// </summary>
  public virtual bool selectionHasDataLabels() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_selectionHasDataLabels(swigCPtr);
    return ret;
  }

  public virtual void removeSelectedDataLabels() {
    CommonDotNetBEPINVOKE.IChartEditor_removeSelectedDataLabels(swigCPtr);
  }

  /// <summary>
  /// Axis methods below take axisIndex as uint, so a negative index cannot be passed from C#.
  /// Nothing here compares an index against this count, so an out-of-range index reaches native
  /// code unchanged.
  /// </summary>
  public virtual uint getAxesCount() {
    uint ret = CommonDotNetBEPINVOKE.IChartEditor_getAxesCount(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Builds a new owning EditorAxisInfo for each call. axisIndex is forwarded without a check
  /// against getAxesCount.
  /// </summary>
  public virtual EditorAxisInfo getAxisInfo(uint axisIndex) {
    EditorAxisInfo ret = new EditorAxisInfo(CommonDotNetBEPINVOKE.IChartEditor_getAxisInfo(swigCPtr, axisIndex), true);
    return ret;
  }

  /// <summary>
  /// Takes an axis index, while getSelectedAxisChartElementInformation below takes only the handle.
  /// Both return owning wrappers.
  /// </summary>
  public virtual ChartElementInformation getAxisChartElementInformation(uint axisIndex) {
    ChartElementInformation ret = new ChartElementInformation(CommonDotNetBEPINVOKE.IChartEditor_getAxisChartElementInformation(swigCPtr, axisIndex), true);
    return ret;
  }

  public virtual ChartElementInformation getSelectedAxisChartElementInformation() {
    ChartElementInformation ret = new ChartElementInformation(CommonDotNetBEPINVOKE.IChartEditor_getSelectedAxisChartElementInformation(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// Axes are reached two ways: by position index here and by axis id in axisWithIdDeleted. Both
  /// are uint and forwarded unchanged, and this class does not convert one to the other.
  /// </summary>
  public virtual bool axisDeleted(uint axisIndex) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_axisDeleted(swigCPtr, axisIndex);
    return ret;
  }

  public virtual bool axisWithIdDeleted(uint axisId) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_axisWithIdDeleted(swigCPtr, axisId);
    return ret;
  }

  /// <summary>
  /// The index-based setter; setAxisWithIdDeleted below does the same through an axis id. Neither
  /// checks the value before forwarding.
  /// </summary>
  public virtual void setAxisDeleted(uint axisIndex, bool deleted) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisDeleted(swigCPtr, axisIndex, deleted);
  }

  public virtual void setAxisWithIdDeleted(uint axisId, bool deleted) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisWithIdDeleted(swigCPtr, axisId, deleted);
  }

  /// <summary>
  /// Forwards only the handle, with no axis argument, unlike setAxisDeleted, which names the axis.
  /// </summary>
  public virtual void deleteAxis() {
    CommonDotNetBEPINVOKE.IChartEditor_deleteAxis(swigCPtr);
  }

  /// <summary>
  /// The tick mark getters come in pairs. The axisIndex overloads call the __SWIG_0 entry points
  /// and the parameterless ones the __SWIG_1 entry points, and each result is cast from int with no
  /// range check.
  /// </summary>
  public virtual TickMark getAxisMajorTickMark(uint axisIndex) {
    TickMark ret = (TickMark)CommonDotNetBEPINVOKE.IChartEditor_getAxisMajorTickMark__SWIG_0(swigCPtr, axisIndex);
    return ret;
  }

  public virtual TickMark getAxisMinorTickMark(uint axisIndex) {
    TickMark ret = (TickMark)CommonDotNetBEPINVOKE.IChartEditor_getAxisMinorTickMark__SWIG_0(swigCPtr, axisIndex);
    return ret;
  }

  /// <summary>
  /// The parameterless overload passes only the handle, so which axis it reads is decided on the
  /// native side.
  /// </summary>
  public virtual TickMark getAxisMajorTickMark() {
    TickMark ret = (TickMark)CommonDotNetBEPINVOKE.IChartEditor_getAxisMajorTickMark__SWIG_1(swigCPtr);
    return ret;
  }

  public virtual TickMark getAxisMinorTickMark() {
    TickMark ret = (TickMark)CommonDotNetBEPINVOKE.IChartEditor_getAxisMinorTickMark__SWIG_1(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The setters follow the same overload split as the getters: the index forms go to __SWIG_0 and
  /// the parameterless forms to __SWIG_1. TickMark is sent as int.
  /// </summary>
  public virtual void setAxisMajorTickMark(uint axisIndex, TickMark tickMark) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisMajorTickMark__SWIG_0(swigCPtr, axisIndex, (int)tickMark);
  }

  public virtual void setAxisMinorTickMark(uint axisIndex, TickMark tickMark) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisMinorTickMark__SWIG_0(swigCPtr, axisIndex, (int)tickMark);
  }

  public virtual void setAxisMajorTickMark(TickMark tickMark) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisMajorTickMark__SWIG_1(swigCPtr, (int)tickMark);
  }

  public virtual void setAxisMinorTickMark(TickMark tickMark) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisMinorTickMark__SWIG_1(swigCPtr, (int)tickMark);
  }

  /// <summary>
  /// isLogScale, getLogBase, setLogBase and removeLogScale each have an axisIndex overload
  /// (__SWIG_0) and a parameterless one (__SWIG_1).
  /// </summary>
  public virtual bool isLogScale(uint axisIndex) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_isLogScale__SWIG_0(swigCPtr, axisIndex);
    return ret;
  }

  public virtual double getLogBase(uint axisIndex) {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getLogBase__SWIG_0(swigCPtr, axisIndex);
    return ret;
  }

  public virtual bool isLogScale() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_isLogScale__SWIG_1(swigCPtr);
    return ret;
  }

  public virtual double getLogBase() {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getLogBase__SWIG_1(swigCPtr);
    return ret;
  }

  /// <summary>
  /// arg1 is the log base, sent unchanged as a double. No check is made here for values such as 0,
  /// 1 or negatives.
  /// </summary>
  public virtual void setLogBase(uint axisIndex, double arg1) {
    CommonDotNetBEPINVOKE.IChartEditor_setLogBase__SWIG_0(swigCPtr, axisIndex, arg1);
  }

  public virtual void removeLogScale(uint axisIndex) {
    CommonDotNetBEPINVOKE.IChartEditor_removeLogScale__SWIG_0(swigCPtr, axisIndex);
  }

  /// <summary>
  /// The parameterless-axis form; arg0 is the base and is forwarded without a check.
  /// </summary>
  public virtual void setLogBase(double arg0) {
    CommonDotNetBEPINVOKE.IChartEditor_setLogBase__SWIG_1(swigCPtr, arg0);
  }

  public virtual void removeLogScale() {
    CommonDotNetBEPINVOKE.IChartEditor_removeLogScale__SWIG_1(swigCPtr);
  }

  /// <summary>
  /// A capability query. The crosses getters and setters below do not call it first.
  /// </summary>
  public virtual bool supportsCrosses() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_supportsCrosses(swigCPtr);
    return ret;
  }

  public virtual CrossesType getCrossesType() {
    CrossesType ret = (CrossesType)CommonDotNetBEPINVOKE.IChartEditor_getCrossesType(swigCPtr);
    return ret;
  }

  /// <summary>
  /// hasCrossesType and hasCrossesAtValue are separate native queries, so this class does not treat
  /// them as mutually exclusive.
  /// </summary>
  public virtual bool hasCrossesType() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasCrossesType(swigCPtr);
    return ret;
  }

  public virtual bool hasCrossesAtValue() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasCrossesAtValue(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Returns the crossing point as a double. getCrossesAtValueString below reads a string form
  /// through a different native call.
  /// </summary>
  public virtual double getCrossesAtValue() {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getCrossesAtValue(swigCPtr);
    return ret;
  }

  public virtual string getCrossesAtValueString() {
    string ret = CommonDotNetBEPINVOKE.IChartEditor_getCrossesAtValueString(swigCPtr);
    return ret;
  }

  public virtual void setCrossesType(CrossesType type) {
    CommonDotNetBEPINVOKE.IChartEditor_setCrossesType(swigCPtr, (int)type);
  }

  /// <summary>
  /// The numeric setter makes no exception check, unlike the string variant that follows.
  /// </summary>
  public virtual void setCrossesAtValue(double value) {
    CommonDotNetBEPINVOKE.IChartEditor_setCrossesAtValue(swigCPtr, value);
  }

  /// <summary>
  /// The string form of the crossing value is followed by the pending-exception check.
  /// </summary>
  public virtual void setCrossesAtValueString(string value) {
    CommonDotNetBEPINVOKE.IChartEditor_setCrossesAtValueString(swigCPtr, value);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Each auto-bound flag comes from its own native query. This class does not link them to the
  /// bound values below.
  /// </summary>
  public virtual bool hasAutoUpperBound() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasAutoUpperBound(swigCPtr);
    return ret;
  }

  public virtual bool hasAutoLowerBound() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasAutoLowerBound(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The numeric bound getters return doubles; the *String getters below give string forms through
  /// separate native calls.
  /// </summary>
  public virtual double getAxisUpperBound() {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getAxisUpperBound(swigCPtr);
    return ret;
  }

  public virtual double getAxisLowerBound() {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getAxisLowerBound(swigCPtr);
    return ret;
  }

  public virtual string getAxisUpperBoundString() {
    string ret = CommonDotNetBEPINVOKE.IChartEditor_getAxisUpperBoundString(swigCPtr);
    return ret;
  }

  public virtual string getAxisLowerBoundString() {
    string ret = CommonDotNetBEPINVOKE.IChartEditor_getAxisLowerBoundString(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The numeric bound setters forward a double without a range check here, so a lower bound above
  /// the upper one is passed on as is.
  /// </summary>
  public virtual void setAxisUpperBound(double value) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisUpperBound(swigCPtr, value);
  }

  public virtual void setAxisLowerBound(double value) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisLowerBound(swigCPtr, value);
  }

  /// <summary>
  /// Both string bound setters are followed by the pending-exception check, which the double
  /// setters above lack.
  /// </summary>
  public virtual void setAxisUpperBoundString(string value) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisUpperBoundString(swigCPtr, value);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void setAxisLowerBoundString(string value) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisLowerBoundString(swigCPtr, value);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The reset methods pass only the handle.
  /// </summary>
  public virtual void resetAxisUpperBound() {
    CommonDotNetBEPINVOKE.IChartEditor_resetAxisUpperBound(swigCPtr);
  }

  public virtual void resetAxisLowerBound() {
    CommonDotNetBEPINVOKE.IChartEditor_resetAxisLowerBound(swigCPtr);
  }

  /// <summary>
  /// The native int is cast to AxisOrientation with no range check.
  /// </summary>
  public virtual AxisOrientation getAxisOrientation() {
    AxisOrientation ret = (AxisOrientation)CommonDotNetBEPINVOKE.IChartEditor_getAxisOrientation(swigCPtr);
    return ret;
  }

  public virtual void setAxisOrientation(AxisOrientation orientation) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisOrientation(swigCPtr, (int)orientation);
  }

  /// <summary>
  /// Cast from int as well. setTickLabelPosition sends the enum back as int.
  /// </summary>
  public virtual TickLabelPosition getTickLabelPosition() {
    TickLabelPosition ret = (TickLabelPosition)CommonDotNetBEPINVOKE.IChartEditor_getTickLabelPosition(swigCPtr);
    return ret;
  }

  public virtual void setTickLabelPosition(TickLabelPosition pos) {
    CommonDotNetBEPINVOKE.IChartEditor_setTickLabelPosition(swigCPtr, (int)pos);
  }

  /// <summary>
  /// Gridline calls come in three forms: by axis index, by axis id (the *WithId and *ById methods)
  /// and for the selected axis (no argument). Each forwards directly to its own native entry point.
  /// </summary>
  public virtual bool supportsGridlines(uint axisIndex) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_supportsGridlines(swigCPtr, axisIndex);
    return ret;
  }

  public virtual bool hasMajorGridlines(uint axisIndex) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasMajorGridlines(swigCPtr, axisIndex);
    return ret;
  }

  public virtual void setMajorGridlines(uint axisIndex, bool enable) {
    CommonDotNetBEPINVOKE.IChartEditor_setMajorGridlines(swigCPtr, axisIndex, enable);
  }

  /// <summary>
  /// Uses an axis id. The matching setter below is named setMajorGridlinesById, with ById rather
  /// than WithId.
  /// </summary>
  public virtual bool hasMajorGridlinesWithId(uint axisId) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasMajorGridlinesWithId(swigCPtr, axisId);
    return ret;
  }

  public virtual void setMajorGridlinesById(uint axisId, bool enable) {
    CommonDotNetBEPINVOKE.IChartEditor_setMajorGridlinesById(swigCPtr, axisId, enable);
  }

  public virtual bool hasMinorGridlines(uint axisIndex) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasMinorGridlines(swigCPtr, axisIndex);
    return ret;
  }

  public virtual void setMinorGridlines(uint axisIndex, bool enable) {
    CommonDotNetBEPINVOKE.IChartEditor_setMinorGridlines(swigCPtr, axisIndex, enable);
  }

  /// <summary>
  /// The id-based minor gridline query. setMinorGridlinesById below writes the matching setting.
  /// </summary>
  public virtual bool hasMinorGridlinesWithId(uint axisId) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasMinorGridlinesWithId(swigCPtr, axisId);
    return ret;
  }

  public virtual void setMinorGridlinesById(uint axisId, bool enable) {
    CommonDotNetBEPINVOKE.IChartEditor_setMinorGridlinesById(swigCPtr, axisId, enable);
  }

  /// <summary>
  /// The selected-axis variants take only the handle, so no index or id is involved.
  /// </summary>
  public virtual bool selectedAxisSupportsGridlines() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_selectedAxisSupportsGridlines(swigCPtr);
    return ret;
  }

  public virtual bool selectedAxisHasMajorGridlines() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_selectedAxisHasMajorGridlines(swigCPtr);
    return ret;
  }

  public virtual void setMajorGridlinesForSelectedAxis(bool enable) {
    CommonDotNetBEPINVOKE.IChartEditor_setMajorGridlinesForSelectedAxis(swigCPtr, enable);
  }

  public virtual bool selectedAxisHasMinorGridlines() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_selectedAxisHasMinorGridlines(swigCPtr);
    return ret;
  }

  public virtual void setMinorGridlinesForSelectedAxis(bool enable) {
    CommonDotNetBEPINVOKE.IChartEditor_setMinorGridlinesForSelectedAxis(swigCPtr, enable);
  }

  /// <summary>
  /// The format string and the source-linked flag are read through two separate native calls.
  /// </summary>
  public virtual string getNumberFormatString() {
    string ret = CommonDotNetBEPINVOKE.IChartEditor_getNumberFormatString(swigCPtr);
    return ret;
  }

  public virtual bool isNumberFormatSourceLinked() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_isNumberFormatSourceLinked(swigCPtr);
    return ret;
  }

  /// <summary>
  /// This overload sends sourceLinked to __SWIG_0; the one-argument overload below calls __SWIG_1
  /// with only the string. Both check for a pending exception.
  /// </summary>
  public virtual void setNumberFormat(string numberFormat, bool sourceLinked) {
    CommonDotNetBEPINVOKE.IChartEditor_setNumberFormat__SWIG_0(swigCPtr, numberFormat, sourceLinked);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void setNumberFormat(string numberFormat) {
    CommonDotNetBEPINVOKE.IChartEditor_setNumberFormat__SWIG_1(swigCPtr, numberFormat);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual bool supportsDisplayUnits() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_supportsDisplayUnits(swigCPtr);
    return ret;
  }

  /// <summary>
  /// There are two built-in unit enums: BuiltInUnit from getBuiltInDisplayUnits and AxisUnit from
  /// the Ex variant. Each is cast from a native int with no range check.
  /// </summary>
  public virtual BuiltInUnit getBuiltInDisplayUnits() {
    BuiltInUnit ret = (BuiltInUnit)CommonDotNetBEPINVOKE.IChartEditor_getBuiltInDisplayUnits(swigCPtr);
    return ret;
  }

  public virtual AxisUnit getBuiltInDisplayUnitsEx() {
    AxisUnit ret = (AxisUnit)CommonDotNetBEPINVOKE.IChartEditor_getBuiltInDisplayUnitsEx(swigCPtr);
    return ret;
  }

  public virtual double getCustomDisplayUnits() {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getCustomDisplayUnits(swigCPtr);
    return ret;
  }

  /// <summary>
  /// hasBuiltInDisplayUnits, hasBuiltInDisplayUnitsEx and hasCustomDisplayUnits are independent
  /// native queries, and this class does not check that only one holds.
  /// </summary>
  public virtual bool hasBuiltInDisplayUnits() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasBuiltInDisplayUnits(swigCPtr);
    return ret;
  }

  public virtual bool hasBuiltInDisplayUnitsEx() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasBuiltInDisplayUnitsEx(swigCPtr);
    return ret;
  }

  public virtual bool hasCustomDisplayUnits() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasCustomDisplayUnits(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The setters send the enum as int; setCustomDisplayUnits sends a double unchanged.
  /// </summary>
  public virtual void setBuiltInDisplayUnits(BuiltInUnit unit) {
    CommonDotNetBEPINVOKE.IChartEditor_setBuiltInDisplayUnits(swigCPtr, (int)unit);
  }

  public virtual void setBuiltInDisplayUnitsEx(AxisUnit unit) {
    CommonDotNetBEPINVOKE.IChartEditor_setBuiltInDisplayUnitsEx(swigCPtr, (int)unit);
  }

  public virtual void setCustomDisplayUnits(double value) {
    CommonDotNetBEPINVOKE.IChartEditor_setCustomDisplayUnits(swigCPtr, value);
  }

  public virtual void removeDisplayUnits() {
    CommonDotNetBEPINVOKE.IChartEditor_removeDisplayUnits(swigCPtr);
  }

  /// <summary>
  /// Label visibility is queried here and changed by the show/hide pair below, each of which passes
  /// only the handle.
  /// </summary>
  public virtual bool hasDisplayUnitsLabel() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasDisplayUnitsLabel(swigCPtr);
    return ret;
  }

  public virtual void showDisplayUnitsLabel() {
    CommonDotNetBEPINVOKE.IChartEditor_showDisplayUnitsLabel(swigCPtr);
  }

  public virtual void hideDisplayUnitsLabel() {
    CommonDotNetBEPINVOKE.IChartEditor_hideDisplayUnitsLabel(swigCPtr);
  }

  /// <summary>
  /// The auto flags are separate queries; the setters below send doubles without a check here for
  /// zero or negative steps.
  /// </summary>
  public virtual bool hasAutoMinorUnits() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasAutoMinorUnits(swigCPtr);
    return ret;
  }

  public virtual bool hasAutoMajorUnits() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasAutoMajorUnits(swigCPtr);
    return ret;
  }

  public virtual bool hasAutoBaseUnits() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasAutoBaseUnits(swigCPtr);
    return ret;
  }

  public virtual double getAxisMinorUnits() {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getAxisMinorUnits(swigCPtr);
    return ret;
  }

  public virtual double getAxisMajorUnits() {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getAxisMajorUnits(swigCPtr);
    return ret;
  }

  public virtual void setAxisMinorUnits(double value) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisMinorUnits(swigCPtr, value);
  }

  public virtual void setAxisMajorUnits(double value) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisMajorUnits(swigCPtr, value);
  }

  /// <summary>
  /// The reset calls pass only the handle.
  /// </summary>
  public virtual void resetAxisMinorUnits() {
    CommonDotNetBEPINVOKE.IChartEditor_resetAxisMinorUnits(swigCPtr);
  }

  public virtual void resetAxisMajorUnits() {
    CommonDotNetBEPINVOKE.IChartEditor_resetAxisMajorUnits(swigCPtr);
  }

  /// <summary>
  /// Each TimeUnit getter casts a native int to the enum; each setter sends it back as int.
  /// </summary>
  public virtual TimeUnit getAxisBaseTimeUnits() {
    TimeUnit ret = (TimeUnit)CommonDotNetBEPINVOKE.IChartEditor_getAxisBaseTimeUnits(swigCPtr);
    return ret;
  }

  public virtual void setAxisBaseTimeUnits(TimeUnit timeUnit) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisBaseTimeUnits(swigCPtr, (int)timeUnit);
  }

  public virtual void resetAxisBaseUnit() {
    CommonDotNetBEPINVOKE.IChartEditor_resetAxisBaseUnit(swigCPtr);
  }

  public virtual TimeUnit getAxisMajorTimeUnits() {
    TimeUnit ret = (TimeUnit)CommonDotNetBEPINVOKE.IChartEditor_getAxisMajorTimeUnits(swigCPtr);
    return ret;
  }

  public virtual void setAxisMajorTimeUnits(TimeUnit timeUnit) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisMajorTimeUnits(swigCPtr, (int)timeUnit);
  }

  public virtual TimeUnit getAxisMinorTimeUnits() {
    TimeUnit ret = (TimeUnit)CommonDotNetBEPINVOKE.IChartEditor_getAxisMinorTimeUnits(swigCPtr);
    return ret;
  }

  public virtual void setAxisMinorTimeUnits(TimeUnit timeUnit) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisMinorTimeUnits(swigCPtr, (int)timeUnit);
  }

  /// <summary>
  /// supportsCrossesBetween and canChangeCrossesBetween are separate queries. setCrossBetween does
  /// not call either before forwarding.
  /// </summary>
  public virtual bool supportsCrossesBetween() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_supportsCrossesBetween(swigCPtr);
    return ret;
  }

  public virtual bool canChangeCrossesBetween() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_canChangeCrossesBetween(swigCPtr);
    return ret;
  }

  public virtual CrossBetween getCrossBetween() {
    CrossBetween ret = (CrossBetween)CommonDotNetBEPINVOKE.IChartEditor_getCrossBetween(swigCPtr);
    return ret;
  }

  public virtual void setCrossBetween(CrossBetween crossBetween) {
    CommonDotNetBEPINVOKE.IChartEditor_setCrossBetween(swigCPtr, (int)crossBetween);
  }

  /// <summary>
  /// A capability query that setMultiLevelLabels does not consult.
  /// </summary>
  public virtual bool supportsMultiLevelLabels() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_supportsMultiLevelLabels(swigCPtr);
    return ret;
  }

  public virtual bool getMultiLevelLabels() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getMultiLevelLabels(swigCPtr);
    return ret;
  }

  public virtual void setMultiLevelLabels(bool multiLevelLabels) {
    CommonDotNetBEPINVOKE.IChartEditor_setMultiLevelLabels(swigCPtr, multiLevelLabels);
  }

  /// <summary>
  /// The offset is a uint, forwarded with no upper limit checked on this side.
  /// </summary>
  public virtual void setAxisLabelOffset(uint offset) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisLabelOffset(swigCPtr, offset);
  }

  public virtual uint getAxisLabelOffset() {
    uint ret = CommonDotNetBEPINVOKE.IChartEditor_getAxisLabelOffset(swigCPtr);
    return ret;
  }

  public virtual LabelAlignment getAxisLabelAlignment() {
    LabelAlignment ret = (LabelAlignment)CommonDotNetBEPINVOKE.IChartEditor_getAxisLabelAlignment(swigCPtr);
    return ret;
  }

  public virtual void setAxisLabelAlignment(LabelAlignment alignment) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisLabelAlignment(swigCPtr, (int)alignment);
  }

  /// <summary>
  /// The skip counts are uint; zero is forwarded like any other value.
  /// </summary>
  public virtual uint getAxisTickMarkSkip() {
    uint ret = CommonDotNetBEPINVOKE.IChartEditor_getAxisTickMarkSkip(swigCPtr);
    return ret;
  }

  public virtual void setAxisTickMarkSkip(uint tickMarkSkip) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisTickMarkSkip(swigCPtr, tickMarkSkip);
  }

  public virtual uint getAxisLabelSkip() {
    uint ret = CommonDotNetBEPINVOKE.IChartEditor_getAxisLabelSkip(swigCPtr);
    return ret;
  }

  public virtual void setAxisLabelSkip(uint labelSkip) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisLabelSkip(swigCPtr, labelSkip);
  }

  /// <summary>
  /// Forwards a single bool, with no axis argument.
  /// </summary>
  public virtual void showHorizontalAxisLabels(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_showHorizontalAxisLabels(swigCPtr, show);
  }

  /// <summary>
  /// An index-based axis line query; setAxisLine below writes the matching setting by the same
  /// index.
  /// </summary>
  public virtual bool hasAxisLine(uint axisIndex) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasAxisLine(swigCPtr, axisIndex);
    return ret;
  }

  public virtual void setAxisLine(uint axisIndex, bool enable) {
    CommonDotNetBEPINVOKE.IChartEditor_setAxisLine(swigCPtr, axisIndex, enable);
  }

  public virtual bool getDataLabelsShowSeriesName() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getDataLabelsShowSeriesName(swigCPtr);
    return ret;
  }

  public virtual void setDataLabelsShowSeriesName(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setDataLabelsShowSeriesName(swigCPtr, show);
  }

  public virtual bool getDataLabelsShowCategoryName() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getDataLabelsShowCategoryName(swigCPtr);
    return ret;
  }

  public virtual void setDataLabelsShowCategoryName(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setDataLabelsShowCategoryName(swigCPtr, show);
  }

  public virtual bool getDataLabelsShowValue() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getDataLabelsShowValue(swigCPtr);
    return ret;
  }

  public virtual void setDataLabelsShowValue(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setDataLabelsShowValue(swigCPtr, show);
  }

  public virtual bool getDataLabelsShowPercent() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getDataLabelsShowPercent(swigCPtr);
    return ret;
  }

  public virtual void setDataLabelsShowPercent(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setDataLabelsShowPercent(swigCPtr, show);
  }

  public virtual bool getDataLabelsShowLeaderLines() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getDataLabelsShowLeaderLines(swigCPtr);
    return ret;
  }

  public virtual void setDataLabelsShowLeaderLines(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setDataLabelsShowLeaderLines(swigCPtr, show);
  }

  public virtual bool getDataLabelsShowBubbleSize() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getDataLabelsShowBubbleSize(swigCPtr);
    return ret;
  }

  public virtual void setDataLabelsShowBubbleSize(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setDataLabelsShowBubbleSize(swigCPtr, show);
  }

  /// <summary>
  /// The legend key getter; the setter below has its own native entry point and forwards a bool.
  /// </summary>
  public virtual bool getDataLabelsLegendKey() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getDataLabelsLegendKey(swigCPtr);
    return ret;
  }

  public virtual void setDataLabelslegendKey(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setDataLabelslegendKey(swigCPtr, show);
  }

  /// <summary>
  /// Returns a string with no exception check; the setter below adds the check.
  /// </summary>
  public virtual string getDataLabelSeparator() {
    string ret = CommonDotNetBEPINVOKE.IChartEditor_getDataLabelSeparator(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The separator setter is followed by the pending-exception check.
  /// </summary>
  public virtual void setDataLabelSeparator(string separator) {
    CommonDotNetBEPINVOKE.IChartEditor_setDataLabelSeparator(swigCPtr, separator);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void setDataLabelPosition(DataLabelPosition position) {
    CommonDotNetBEPINVOKE.IChartEditor_setDataLabelPosition(swigCPtr, (int)position);
  }

  /// <summary>
  /// The current position and the default position come from separate native calls and are both
  /// cast from int.
  /// </summary>
  public virtual DataLabelPosition getDataLabelPosition() {
    DataLabelPosition ret = (DataLabelPosition)CommonDotNetBEPINVOKE.IChartEditor_getDataLabelPosition(swigCPtr);
    return ret;
  }

  public virtual DataLabelPosition getDefaultDataLabelPosition() {
    DataLabelPosition ret = (DataLabelPosition)CommonDotNetBEPINVOKE.IChartEditor_getDefaultDataLabelPosition(swigCPtr);
    return ret;
  }

  /// <summary>
  /// hasLegend, removeLegend and addLegend make separate native calls; addLegend needs a
  /// LegendPosition, sent as int.
  /// </summary>
  public virtual bool hasLegend() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasLegend(swigCPtr);
    return ret;
  }

  public virtual void removeLegend() {
    CommonDotNetBEPINVOKE.IChartEditor_removeLegend(swigCPtr);
  }

  public virtual void addLegend(LegendPosition position) {
    CommonDotNetBEPINVOKE.IChartEditor_addLegend(swigCPtr, (int)position);
  }

  /// <summary>
  /// The overlay flag is read and written as a plain bool.
  /// </summary>
  public virtual bool getLegendOverlay() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getLegendOverlay(swigCPtr);
    return ret;
  }

  public virtual void setLegendOverlay(bool overlay) {
    CommonDotNetBEPINVOKE.IChartEditor_setLegendOverlay(swigCPtr, overlay);
  }

  /// <summary>
  /// Returns a new owning TrendlineTypeVector on each call.
  /// </summary>
  public virtual TrendlineTypeVector getPossibleTrendlineTypesForData() {
    TrendlineTypeVector ret = new TrendlineTypeVector(CommonDotNetBEPINVOKE.IChartEditor_getPossibleTrendlineTypesForData(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// Cast from a native int with no range check; setTrendlineType sends it back as int.
  /// </summary>
  public virtual TrendlineType getTrendlineType() {
    TrendlineType ret = (TrendlineType)CommonDotNetBEPINVOKE.IChartEditor_getTrendlineType(swigCPtr);
    return ret;
  }

  public virtual void setTrendlineType(TrendlineType type) {
    CommonDotNetBEPINVOKE.IChartEditor_setTrendlineType(swigCPtr, (int)type);
  }

  /// <summary>
  /// The automatic name and the custom name are read through separate native calls, and
  /// hasCustomTrendlineName reports which one is set.
  /// </summary>
  public virtual string getTrendlineAutomaticName() {
    string ret = CommonDotNetBEPINVOKE.IChartEditor_getTrendlineAutomaticName(swigCPtr);
    return ret;
  }

  public virtual bool hasCustomTrendlineName() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasCustomTrendlineName(swigCPtr);
    return ret;
  }

  public virtual string getTrendlineCustomName() {
    string ret = CommonDotNetBEPINVOKE.IChartEditor_getTrendlineCustomName(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The custom name setter checks for a pending exception; removeTrendlineCustomName below passes
  /// only the handle.
  /// </summary>
  public virtual void setTrendlineCustomName(string name) {
    CommonDotNetBEPINVOKE.IChartEditor_setTrendlineCustomName(swigCPtr, name);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void removeTrendlineCustomName() {
    CommonDotNetBEPINVOKE.IChartEditor_removeTrendlineCustomName(swigCPtr);
  }

  /// <summary>
  /// The order and period are uint. setTrendlinePeriod is not checked against getMaxTrendlinePeriod
  /// on this side.
  /// </summary>
  public virtual uint getTrendlineOrder() {
    uint ret = CommonDotNetBEPINVOKE.IChartEditor_getTrendlineOrder(swigCPtr);
    return ret;
  }

  public virtual void setTrendlineOrder(uint order) {
    CommonDotNetBEPINVOKE.IChartEditor_setTrendlineOrder(swigCPtr, order);
  }

  public virtual uint getMaxTrendlinePeriod() {
    uint ret = CommonDotNetBEPINVOKE.IChartEditor_getMaxTrendlinePeriod(swigCPtr);
    return ret;
  }

  public virtual uint getTrendlinePeriod() {
    uint ret = CommonDotNetBEPINVOKE.IChartEditor_getTrendlinePeriod(swigCPtr);
    return ret;
  }

  public virtual void setTrendlinePeriod(uint period) {
    CommonDotNetBEPINVOKE.IChartEditor_setTrendlinePeriod(swigCPtr, period);
  }

  /// <summary>
  /// canTrendlineSetForward and canTrendlineSetBackward are separate queries, and the matching
  /// setters forward their doubles without calling them.
  /// </summary>
  public virtual double getTrendlineForward() {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getTrendlineForward(swigCPtr);
    return ret;
  }

  public virtual bool canTrendlineSetForward() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_canTrendlineSetForward(swigCPtr);
    return ret;
  }

  public virtual void setTrendlineForward(double value) {
    CommonDotNetBEPINVOKE.IChartEditor_setTrendlineForward(swigCPtr, value);
  }

  public virtual double getTrendlineBackward() {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getTrendlineBackward(swigCPtr);
    return ret;
  }

  public virtual bool canTrendlineSetBackward() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_canTrendlineSetBackward(swigCPtr);
    return ret;
  }

  public virtual void setTrendlineBackward(double value) {
    CommonDotNetBEPINVOKE.IChartEditor_setTrendlineBackward(swigCPtr, value);
  }

  /// <summary>
  /// hasTrendlineIntercept and supportsTrendlineIntercept are distinct native queries.
  /// </summary>
  public virtual bool hasTrendlineIntercept() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_hasTrendlineIntercept(swigCPtr);
    return ret;
  }

  public virtual bool supportsTrendlineIntercept() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_supportsTrendlineIntercept(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Checks a candidate intercept value. setTrendlineIntercept does not call this, so a caller
  /// wanting the check must call it first.
  /// </summary>
  public virtual bool canSetTrendlineIntercept(double value) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_canSetTrendlineIntercept(swigCPtr, value);
    return ret;
  }

  public virtual double getTrendlineIntercept() {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getTrendlineIntercept(swigCPtr);
    return ret;
  }

  public virtual void setTrendlineIntercept(double value) {
    CommonDotNetBEPINVOKE.IChartEditor_setTrendlineIntercept(swigCPtr, value);
  }

  public virtual void removeTrendlineIntercept() {
    CommonDotNetBEPINVOKE.IChartEditor_removeTrendlineIntercept(swigCPtr);
  }

  /// <summary>
  /// The equation and R-squared display flags are plain bool accessors, each with its own native
  /// call.
  /// </summary>
  public virtual bool getTrendlineDisplayEquation() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getTrendlineDisplayEquation(swigCPtr);
    return ret;
  }

  public virtual void setTrendlineDisplayEquation(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setTrendlineDisplayEquation(swigCPtr, show);
  }

  public virtual bool getTrendlineDisplayRSquared() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getTrendlineDisplayRSquared(swigCPtr);
    return ret;
  }

  public virtual void setTrendlineDisplayRSquared(bool show) {
    CommonDotNetBEPINVOKE.IChartEditor_setTrendlineDisplayRSquared(swigCPtr, show);
  }

  /// <summary>
  /// chartSupportsTrendlines, selectionSupportsTrendlines and selectionHasTrendlines are
  /// independent queries, and addTrendline does not consult them.
  /// </summary>
  public virtual bool chartSupportsTrendlines() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_chartSupportsTrendlines(swigCPtr);
    return ret;
  }

  public virtual bool selectionSupportsTrendlines() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_selectionSupportsTrendlines(swigCPtr);
    return ret;
  }

  public virtual bool selectionHasTrendlines() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_selectionHasTrendlines(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Returns an owning ChartElementId wrapper built from the native result. The parameterless
  /// overload below calls __SWIG_1 and sends no type.
  /// </summary>
  public virtual ChartElementId addTrendline(TrendlineType type) {
    ChartElementId ret = new ChartElementId(CommonDotNetBEPINVOKE.IChartEditor_addTrendline__SWIG_0(swigCPtr, (int)type), true);
    return ret;
  }

  public virtual ChartElementId addTrendline() {
    ChartElementId ret = new ChartElementId(CommonDotNetBEPINVOKE.IChartEditor_addTrendline__SWIG_1(swigCPtr), true);
    return ret;
  }

  public virtual void removeTrendline() {
    CommonDotNetBEPINVOKE.IChartEditor_removeTrendline(swigCPtr);
  }

  /// <summary>
  /// The error bar type and value type are two separate enums, each cast from int on read and sent
  /// as int on write.
  /// </summary>
  public virtual ErrorBarType getErrorBarsType() {
    ErrorBarType ret = (ErrorBarType)CommonDotNetBEPINVOKE.IChartEditor_getErrorBarsType(swigCPtr);
    return ret;
  }

  public virtual void setErrorBarsType(ErrorBarType type) {
    CommonDotNetBEPINVOKE.IChartEditor_setErrorBarsType(swigCPtr, (int)type);
  }

  public virtual ErrorBarValueType getErrorBarsValueType() {
    ErrorBarValueType ret = (ErrorBarValueType)CommonDotNetBEPINVOKE.IChartEditor_getErrorBarsValueType(swigCPtr);
    return ret;
  }

  public virtual void setErrorBarsValueType(ErrorBarValueType type) {
    CommonDotNetBEPINVOKE.IChartEditor_setErrorBarsValueType(swigCPtr, (int)type);
  }

  public virtual bool getErrorBarsNoEndCap() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_getErrorBarsNoEndCap(swigCPtr);
    return ret;
  }

  public virtual void setErrorBarsNoEndCap(bool noCap) {
    CommonDotNetBEPINVOKE.IChartEditor_setErrorBarsNoEndCap(swigCPtr, noCap);
  }

  /// <summary>
  /// Takes a value type and returns a double from native code. getErrorBarsValue below takes no
  /// argument.
  /// </summary>
  public virtual double getDefaultErrorBarsValueForType(ErrorBarValueType type) {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getDefaultErrorBarsValueForType(swigCPtr, (int)type);
    return ret;
  }

  public virtual double getErrorBarsValue() {
    double ret = CommonDotNetBEPINVOKE.IChartEditor_getErrorBarsValue(swigCPtr);
    return ret;
  }

  public virtual void setErrorBarsValue(double value) {
    CommonDotNetBEPINVOKE.IChartEditor_setErrorBarsValue(swigCPtr, value);
  }

  /// <summary>
  /// addErrorBars has two overloads: __SWIG_0 with a value type and __SWIG_1 with none.
  /// </summary>
  public virtual void addErrorBars(ErrorBarValueType type) {
    CommonDotNetBEPINVOKE.IChartEditor_addErrorBars__SWIG_0(swigCPtr, (int)type);
  }

  public virtual void addErrorBars() {
    CommonDotNetBEPINVOKE.IChartEditor_addErrorBars__SWIG_1(swigCPtr);
  }

  public virtual void removeErrorBars() {
    CommonDotNetBEPINVOKE.IChartEditor_removeErrorBars(swigCPtr);
  }

  /// <summary>
  /// chartSupportsErrorBars, selectionSupportsErrorBars and selectionHasErrorBars are separate
  /// native queries, and this class does not consult them before adding or removing error bars.
  /// </summary>
  public virtual bool chartSupportsErrorBars() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_chartSupportsErrorBars(swigCPtr);
    return ret;
  }

  public virtual bool selectionSupportsErrorBars() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_selectionSupportsErrorBars(swigCPtr);
    return ret;
  }

  public virtual bool selectionHasErrorBars() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_selectionHasErrorBars(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Series methods below take uint indices and forward them without comparing them to this count.
  /// </summary>
  public virtual uint getSeriesCount() {
    uint ret = CommonDotNetBEPINVOKE.IChartEditor_getSeriesCount(swigCPtr);
    return ret;
  }

  public virtual bool doesSerieHaveDisplayName(uint index) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_doesSerieHaveDisplayName(swigCPtr, index);
    return ret;
  }

  /// <summary>
  /// getSerieDisplayName returns a plain string. getSerieName below returns an owning SerieFormula
  /// wrapper instead.
  /// </summary>
  public virtual string getSerieDisplayName(uint serieIndex) {
    string ret = CommonDotNetBEPINVOKE.IChartEditor_getSerieDisplayName(swigCPtr, serieIndex);
    return ret;
  }

  public virtual SerieFormula getSerieName(uint serieIndex) {
    SerieFormula ret = new SerieFormula(CommonDotNetBEPINVOKE.IChartEditor_getSerieName(swigCPtr, serieIndex), true);
    return ret;
  }

  /// <summary>
  /// Passes the formula's handle and then rethrows any recorded native exception.
  /// </summary>
  public virtual void setSerieName(uint serieIndex, SerieFormula serieFormula) {
    CommonDotNetBEPINVOKE.IChartEditor_setSerieName(swigCPtr, serieIndex, SerieFormula.getCPtr(serieFormula));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual bool supportsLiterals() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_supportsLiterals(swigCPtr);
    return ret;
  }

  public virtual bool supportsYFormula(uint serieIndex) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_supportsYFormula(swigCPtr, serieIndex);
    return ret;
  }

  public virtual SerieFormula getYFormula(uint serieIndex) {
    SerieFormula ret = new SerieFormula(CommonDotNetBEPINVOKE.IChartEditor_getYFormula(swigCPtr, serieIndex), true);
    return ret;
  }

  public virtual void setYFormula(uint serieIndex, SerieFormula formula) {
    CommonDotNetBEPINVOKE.IChartEditor_setYFormula(swigCPtr, serieIndex, SerieFormula.getCPtr(formula));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual bool supportsXFormula(uint serieIndex) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_supportsXFormula(swigCPtr, serieIndex);
    return ret;
  }

  public virtual SerieFormula getXFormula(uint serieIndex) {
    SerieFormula ret = new SerieFormula(CommonDotNetBEPINVOKE.IChartEditor_getXFormula(swigCPtr, serieIndex), true);
    return ret;
  }

  public virtual void setXFormula(uint serieIndex, SerieFormula formula) {
    CommonDotNetBEPINVOKE.IChartEditor_setXFormula(swigCPtr, serieIndex, SerieFormula.getCPtr(formula));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Takes no series index, only the formula handle, followed by the exception check.
  /// </summary>
  public virtual void setCategoryAxisLabelsFormula(SerieFormula formula) {
    CommonDotNetBEPINVOKE.IChartEditor_setCategoryAxisLabelsFormula(swigCPtr, SerieFormula.getCPtr(formula));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Takes two uint indices, a series and a category, both forwarded unchanged.
  /// </summary>
  public virtual string getCategoryDisplayName(uint serieIndex, uint categoryIndex) {
    string ret = CommonDotNetBEPINVOKE.IChartEditor_getCategoryDisplayName(swigCPtr, serieIndex, categoryIndex);
    return ret;
  }

  public virtual bool supportsZFormula(uint serieIndex) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_supportsZFormula(swigCPtr, serieIndex);
    return ret;
  }

  public virtual SerieFormula getZFormula(uint serieIndex) {
    SerieFormula ret = new SerieFormula(CommonDotNetBEPINVOKE.IChartEditor_getZFormula(swigCPtr, serieIndex), true);
    return ret;
  }

  public virtual void setZFormula(uint serieIndex, SerieFormula formula) {
    CommonDotNetBEPINVOKE.IChartEditor_setZFormula(swigCPtr, serieIndex, SerieFormula.getCPtr(formula));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// InsertType is cast from a native int with no range check.
  /// </summary>
  public virtual InsertType getChartType() {
    InsertType ret = (InsertType)CommonDotNetBEPINVOKE.IChartEditor_getChartType(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The overload without a callback has no exception check; the callback overload below passes
  /// IUIAsyncCallback.getCPtr(callback) and does check.
  /// </summary>
  public virtual void changeChartType(InsertType type) {
    CommonDotNetBEPINVOKE.IChartEditor_changeChartType__SWIG_0(swigCPtr, (int)type);
  }

  public virtual void changeChartType(InsertType type, IUIAsyncCallback callback) {
    CommonDotNetBEPINVOKE.IChartEditor_changeChartType__SWIG_1(swigCPtr, (int)type, IUIAsyncCallback.getCPtr(callback));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// A separate query; changeChartType does not call it before forwarding.
  /// </summary>
  public virtual bool canChangeChartType(InsertType type) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_canChangeChartType(swigCPtr, (int)type);
    return ret;
  }

  /// <summary>
  /// Wrapped with ownership false, so this wrapper is not marked to free the native layouts object.
  /// </summary>
  public virtual SWIGTYPE_p_quarefen__charts__ChartPredefinedLayouts getChartLayouts() {
    SWIGTYPE_p_quarefen__charts__ChartPredefinedLayouts ret = new SWIGTYPE_p_quarefen__charts__ChartPredefinedLayouts(CommonDotNetBEPINVOKE.IChartEditor_getChartLayouts(swigCPtr), false);
    return ret;
  }

  public virtual ChartLayoutType getCurrentChartLayoutType() {
    ChartLayoutType ret = (ChartLayoutType)CommonDotNetBEPINVOKE.IChartEditor_getCurrentChartLayoutType(swigCPtr);
    return ret;
  }

  /// <summary>
  /// setLayout below takes a uint index that is not compared with this count here.
  /// </summary>
  public virtual uint getChartLayoutsCount() {
    uint ret = CommonDotNetBEPINVOKE.IChartEditor_getChartLayoutsCount(swigCPtr);
    return ret;
  }

  public virtual void setLayout(uint index) {
    CommonDotNetBEPINVOKE.IChartEditor_setLayout__SWIG_0(swigCPtr, index);
  }

  /// <summary>
  /// The callback variant passes the callback's native handle and checks for a pending exception.
  /// </summary>
  public virtual void setLayout(uint index, IUIAsyncCallback callback) {
    CommonDotNetBEPINVOKE.IChartEditor_setLayout__SWIG_1(swigCPtr, index, IUIAsyncCallback.getCPtr(callback));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Also wrapped with ownership false, like getChartLayouts.
  /// </summary>
  public virtual SWIGTYPE_p_quarefen__charts__ChartPredefinedStyles getChartStyles() {
    SWIGTYPE_p_quarefen__charts__ChartPredefinedStyles ret = new SWIGTYPE_p_quarefen__charts__ChartPredefinedStyles(CommonDotNetBEPINVOKE.IChartEditor_getChartStyles(swigCPtr), false);
    return ret;
  }

  public virtual ChartStyleType getCurrentChartStyleType() {
    ChartStyleType ret = (ChartStyleType)CommonDotNetBEPINVOKE.IChartEditor_getCurrentChartStyleType(swigCPtr);
    return ret;
  }

  public virtual uint getChartStylesCount() {
    uint ret = CommonDotNetBEPINVOKE.IChartEditor_getChartStylesCount(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Styles are addressed two ways: by int id here and by uint index in setStyle. Each has a
  /// callback overload that adds the exception check.
  /// </summary>
  public virtual void setStyleByID(int id) {
    CommonDotNetBEPINVOKE.IChartEditor_setStyleByID__SWIG_0(swigCPtr, id);
  }

  public virtual void setStyle(uint index) {
    CommonDotNetBEPINVOKE.IChartEditor_setStyle__SWIG_0(swigCPtr, index);
  }

  public virtual void setStyle(uint index, IUIAsyncCallback callback) {
    CommonDotNetBEPINVOKE.IChartEditor_setStyle__SWIG_1(swigCPtr, index, IUIAsyncCallback.getCPtr(callback));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void setStyleByID(int id, IUIAsyncCallback callback) {
    CommonDotNetBEPINVOKE.IChartEditor_setStyleByID__SWIG_1(swigCPtr, id, IUIAsyncCallback.getCPtr(callback));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns an owning IntVector on each call.
  /// </summary>
  public virtual IntVector getAvailableChartStyles() {
    IntVector ret = new IntVector(CommonDotNetBEPINVOKE.IChartEditor_getAvailableChartStyles(swigCPtr), true);
    return ret;
  }

  public virtual int getCurrentChartStyleID() {
    int ret = CommonDotNetBEPINVOKE.IChartEditor_getCurrentChartStyleID(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Passes only the handle and returns nothing.
  /// </summary>
  public virtual void loadStylesForCurrentChart() {
    CommonDotNetBEPINVOKE.IChartEditor_loadStylesForCurrentChart(swigCPtr);
  }

  /// <summary>
  /// The style preview takes dpi as a double, while both layout preview overloads take an int. All
  /// values are forwarded unchanged, and an owning SkBitmapWrapper is returned.
  /// </summary>
  public virtual SkBitmapWrapper getChartStylePreview(uint index, double width, double height, double dpi) {
    SkBitmapWrapper ret = new SkBitmapWrapper(CommonDotNetBEPINVOKE.IChartEditor_getChartStylePreview(swigCPtr, index, width, height, dpi), true);
    return ret;
  }

  public virtual SkBitmapWrapper getChartLayoutPreview(uint index, double width, double height, int dpi) {
    SkBitmapWrapper ret = new SkBitmapWrapper(CommonDotNetBEPINVOKE.IChartEditor_getChartLayoutPreview__SWIG_0(swigCPtr, index, width, height, dpi), true);
    return ret;
  }

  /// <summary>
  /// This overload adds a ChartLayoutType, sent as int, before the index and routes to __SWIG_1.
  /// </summary>
  public virtual SkBitmapWrapper getChartLayoutPreview(ChartLayoutType layoutType, uint index, double width, double height, int dpi) {
    SkBitmapWrapper ret = new SkBitmapWrapper(CommonDotNetBEPINVOKE.IChartEditor_getChartLayoutPreview__SWIG_1(swigCPtr, (int)layoutType, index, width, height, dpi), true);
    return ret;
  }

  /// <summary>
  /// Returns an owning StringVector. The overload below also takes a ChartLayoutType.
  /// </summary>
  public virtual StringVector getChartLayoutTooltip(uint index) {
    StringVector ret = new StringVector(CommonDotNetBEPINVOKE.IChartEditor_getChartLayoutTooltip__SWIG_0(swigCPtr, index), true);
    return ret;
  }

  public virtual StringVector getChartLayoutTooltip(ChartLayoutType layoutType, uint index) {
    StringVector ret = new StringVector(CommonDotNetBEPINVOKE.IChartEditor_getChartLayoutTooltip__SWIG_1(swigCPtr, (int)layoutType, index), true);
    return ret;
  }

  /// <summary>
  /// The current predefined color is cast from int; setColors sends it back as int.
  /// </summary>
  public virtual PredefinedColor getPredefinedColor() {
    PredefinedColor ret = (PredefinedColor)CommonDotNetBEPINVOKE.IChartEditor_getPredefinedColor(swigCPtr);
    return ret;
  }

  public virtual void setColors(PredefinedColor color) {
    CommonDotNetBEPINVOKE.IChartEditor_setColors__SWIG_0(swigCPtr, (int)color);
  }

  public virtual void setColors(PredefinedColor color, IUIAsyncCallback callback) {
    CommonDotNetBEPINVOKE.IChartEditor_setColors__SWIG_1(swigCPtr, (int)color, IUIAsyncCallback.getCPtr(callback));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns an owning PredefinedColorPreviewVector.
  /// </summary>
  public virtual PredefinedColorPreviewVector getColorsPreview() {
    PredefinedColorPreviewVector ret = new PredefinedColorPreviewVector(CommonDotNetBEPINVOKE.IChartEditor_getColorsPreview(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// addSerie sends only the handle. deleteSerie and moveSerie forward their uint indices without
  /// checks here, so equal from and to indices are passed on as is.
  /// </summary>
  public virtual void addSerie() {
    CommonDotNetBEPINVOKE.IChartEditor_addSerie(swigCPtr);
  }

  public virtual void deleteSerie(uint index) {
    CommonDotNetBEPINVOKE.IChartEditor_deleteSerie(swigCPtr, index);
  }

  public virtual void moveSerie(uint fromIndex, uint toIndex) {
    CommonDotNetBEPINVOKE.IChartEditor_moveSerie(swigCPtr, fromIndex, toIndex);
  }

  /// <summary>
  /// The formula group is passed by its native handle, followed by the exception check.
  /// </summary>
  public virtual void setSerieFormulas(uint index, SerieFormulaGroup formulaGroup) {
    CommonDotNetBEPINVOKE.IChartEditor_setSerieFormulas(swigCPtr, index, SerieFormulaGroup.getCPtr(formulaGroup));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns the native bool. canRemoveSelectedElement below is a separate query that this method
  /// does not call.
  /// </summary>
  public virtual bool removeSelectedElement() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_removeSelectedElement(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Removes by id; the bool result is returned only if no exception was recorded.
  /// </summary>
  public virtual bool removeElementById(ChartElementId elementId) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_removeElementById(swigCPtr, ChartElementId.getCPtr(elementId));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Passes the id handle and checks for a pending exception before returning.
  /// </summary>
  public virtual bool canRemoveElementById(ChartElementId elementId) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_canRemoveElementById(swigCPtr, ChartElementId.getCPtr(elementId));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual bool canRemoveSelectedElement() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_canRemoveSelectedElement(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The axis title methods take a uint axis index and forward it unchanged.
  /// </summary>
  public virtual bool axisHasTitle(uint axisIndex) {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_axisHasTitle(swigCPtr, axisIndex);
    return ret;
  }

  public virtual void removeAxisTitle(uint axisIndex) {
    CommonDotNetBEPINVOKE.IChartEditor_removeAxisTitle(swigCPtr, axisIndex);
  }

  public virtual void addAxisTitle(uint axisIndex) {
    CommonDotNetBEPINVOKE.IChartEditor_addAxisTitle(swigCPtr, axisIndex);
  }

  /// <summary>
  /// beginChanges, commitChanges, cancelChanges and isPerformingChanges each make their own native
  /// call; this class keeps no flag of its own between them.
  /// </summary>
  public virtual void beginChanges() {
    CommonDotNetBEPINVOKE.IChartEditor_beginChanges(swigCPtr);
  }

  /// <summary>
  /// Returns the native bool result of the commit.
  /// </summary>
  public virtual bool commitChanges() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_commitChanges(swigCPtr);
    return ret;
  }

  public virtual void cancelChanges() {
    CommonDotNetBEPINVOKE.IChartEditor_cancelChanges(swigCPtr);
  }

  public virtual bool isPerformingChanges() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_isPerformingChanges(swigCPtr);
    return ret;
  }

  /// <summary>
  /// onStartEditing and onEndEditing pass only the handle and return nothing.
  /// </summary>
  public virtual void onStartEditing() {
    CommonDotNetBEPINVOKE.IChartEditor_onStartEditing(swigCPtr);
  }

  public virtual void onEndEditing() {
    CommonDotNetBEPINVOKE.IChartEditor_onEndEditing(swigCPtr);
  }

  /// <summary>
  /// A plain bool query on the native editor.
  /// </summary>
  public virtual bool isComplexChange() {
    bool ret = CommonDotNetBEPINVOKE.IChartEditor_isComplexChange(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Forwards only the handle to its native entry point and returns nothing.
  /// </summary>
  public virtual void testingButtonTrigger() {
    CommonDotNetBEPINVOKE.IChartEditor_testingButtonTrigger(swigCPtr);
  }

}

}
