/*
 * Lets managed code drive a native shapes-sheet editor: it reads and changes the shape selection,
 * hit-tests shapes and chart elements, crops pictures, moves, resizes, rotates and aligns shapes,
 * inserts new shapes and renders the selection into pixel buffers or bitmaps. The query and edit
 * methods send the stored handle swigCPtr and their arguments to a static entry point on
 * CommonDotNetBEPINVOKE, then convert the reply. A native pointer becomes a wrapper object, a zero
 * pointer becomes null, and enum values cross the boundary as int. Many calls then poll
 * CommonDotNetBEPINVOKE.SWIGPendingException and rethrow any exception the native side queued
 * during that call. Selection, crop mode, change batches, drags and insertions are all native
 * state, so the managed object holds only handles, and the begin/drag/end and insert
 * begin/resize/end calls act on that state through the same handle.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;
using String = quarefen.wordbe.String;

/// <summary>
/// Derives from TextSheetEditor and overrides canStartTextEditing, startTextEditing,
/// endTextEditing, followHyperlink, getHyperlinkInSelection and Dispose, so a caller holding the
/// base type still reaches the shapes-specific native functions for those members.
/// </summary>
public class ShapesSheetEditor : TextSheetEditor {
  /// <summary>
  /// Native pointer as this class sees it, kept apart from the upcast pointer the base constructor
  /// receives. Wrapping it in HandleRef keeps this managed object reachable while a native call
  /// that uses it is running. Dispose replaces it with a zero handle once the native object is
  /// released or given up.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// The base class is given the pointer returned by ShapesSheetEditor_SWIGUpcast(cPtr), while this
  /// class keeps the original cPtr, so base-class and derived calls each send their own view of the
  /// same native object. cMemoryOwn goes to the base; Dispose here deletes the native object only
  /// while swigCMemOwn is true.
  /// </summary>
  public ShapesSheetEditor(IntPtr cPtr, bool cMemoryOwn) : base(CommonDotNetBEPINVOKE.ShapesSheetEditor_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Lets other wrappers hand this editor to native calls, as copyLastFill does. A null editor maps
  /// to a HandleRef over IntPtr.Zero instead of throwing, so copyLastFill(null) sends a zero handle
  /// rather than failing in managed code.
  /// </summary>
  public static HandleRef getCPtr(ShapesSheetEditor obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs on the finalizer thread only if Dispose was never called, because Dispose calls
  /// GC.SuppressFinalize. It then performs the same release path as an explicit Dispose.
  /// </summary>
  ~ShapesSheetEditor() {
    Dispose();
  }

  /// <summary>
  /// Worked case for an owning editor. On the first call the handle is nonzero and swigCMemOwn is
  /// true, so the flag is cleared, delete_ShapesSheetEditor runs and the handle is zeroed. On a
  /// second call the handle is already IntPtr.Zero, so the native delete is skipped and only
  /// SuppressFinalize and base.Dispose run.
  /// </summary>
  public override void Dispose() {
    // Locking on the instance serializes an explicit Dispose against another thread or the
    // finalizer, so two callers cannot both pass the handle test and issue the native delete
    // twice.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // The ownership flag is cleared before the delete call, so any later pass through this
          // method sees false and cannot release the same native object again.
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_ShapesSheetEditor(swigCPtr);
        }
        // The handle is zeroed even for a non-owning wrapper, so any later call through this
        // instance sends a zero handle instead of the old pointer.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      // base.Dispose runs on every call, including repeat calls made after the handle was already
      // zeroed, and it runs inside the same lock.
      base.Dispose();
    }
  }

  /// <summary>
  /// Returns the native int unchanged. No pending-exception check follows this call.
  /// </summary>
  public int getSelectedSheetIndex() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedSheetIndex(swigCPtr);
  }

  public bool hasSelection() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_hasSelection(swigCPtr);
  }

  /// <summary>
  /// Overrides the TextSheetEditor member, so text-editing decisions made through the base type use
  /// the shapes editor's native answer.
  /// </summary>
  public override bool canStartTextEditing() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canStartTextEditing(swigCPtr);
  }

  public bool hasSelectedShape() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_hasSelectedShape(swigCPtr);
  }

  /// <summary>
  /// Virtual, so a subclass can extend clearing. The base behaviour is a single native call with no
  /// pending-exception check.
  /// </summary>
  public virtual void clearShapeSelection() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_clearShapeSelection(swigCPtr);
  }

  /// <summary>
  /// Unlike the Shape getters, this makes no zero-pointer test, so it always returns a ShapeIdType
  /// wrapper built with ownership true. Its value comes from the native selection at selIndex.
  /// </summary>
  public ShapeIdType getSelectedShapeID(int selIndex) {
    return new ShapeIdType(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeID(swigCPtr, selIndex), true);
  }

  /// <summary>
  /// Same conversion as getSelectedShapeID but from the root entry point; getSelectedShapeRoot
  /// returns the matching Shape object for the same selIndex.
  /// </summary>
  public ShapeIdType getSelectedShapeRootID(int selIndex) {
    return new ShapeIdType(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeRootID(swigCPtr, selIndex), true);
  }

  /// <summary>
  /// Returns the native set inside an opaque SWIGTYPE wrapper that exposes no operations in this
  /// class. It is built with ownership true.
  /// </summary>
  public SWIGTYPE_p_std__setT_quarefen__shapes__ShapeIdType_t getSelectedShapeIDsSet() {
    return new SWIGTYPE_p_std__setT_quarefen__shapes__ShapeIdType_t(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeIDsSet(swigCPtr), true);
  }

  /// <summary>
  /// Returns the selected IDs as a ShapeIdTypeVector wrapper built with ownership true. The wrapper
  /// is created even if the native vector is empty, so the result is never null.
  /// </summary>
  public ShapeIdTypeVector getSelectedShapeIDs() {
    return new ShapeIdTypeVector(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeIDs(swigCPtr), true);
  }

  /// <summary>
  /// Sends the vector by handle together with the target sheet index. Afterwards it polls for a
  /// native exception, so a failure inside the native selection update surfaces here as a managed
  /// throw.
  /// </summary>
  public void setSelectedShapeIDs(ShapeIdTypeVector selectedShapeIDs, int sheetIndex) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setSelectedShapeIDs(swigCPtr, ShapeIdTypeVector.getCPtr(selectedShapeIDs), sheetIndex);
    // Pending is read right after the native call returns. If the native side recorded an error,
    // Retrieve hands back that exception and it is thrown here, so the failure is raised on the
    // calling thread instead of being dropped.
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Unlike setSelectedShapeIDs, no pending-exception check follows this call, so the void return
  /// gives the caller no signal about the outcome.
  /// </summary>
  public void selectAllShapes(int sheetIndex) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_selectAllShapes(swigCPtr, sheetIndex);
  }

  /// <summary>
  /// A zero native pointer yields null, so callers must test the result. A nonzero pointer is
  /// wrapped with ownership true.
  /// </summary>
  public Shape getSelectedShape(int selIndex) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShape(swigCPtr, selIndex);
    return (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
  }

  /// <summary>
  /// The element comes back as an opaque ShapeBase wrapper with ownership true, or null when the
  /// native pointer is zero.
  /// </summary>
  public SWIGTYPE_p_quarefen__shapes__ShapeBase getSelectedChartElement() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedChartElement(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_quarefen__shapes__ShapeBase(cPtr, true);
  }

  /// <summary>
  /// Returns null when the native call yields a zero pointer; otherwise the Shape wrapper is
  /// created with ownership true.
  /// </summary>
  public Shape getTheOnlySelectedShape() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getTheOnlySelectedShape(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
  }

  public Shape getSelectedShapeRoot(int selIndex) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeRoot(swigCPtr, selIndex);
    return (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
  }

  /// <summary>
  /// Unlike the Shape getters, the group wrapper is created with ownership false. A zero pointer
  /// still yields null.
  /// </summary>
  public SWIGTYPE_p_quarefen__shapes__ShapeGroup getSelectedChartShapeGroup() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedChartShapeGroup(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_quarefen__shapes__ShapeGroup(cPtr, false);
  }

  /// <summary>
  /// Returns the native count unchanged. The selIndex-based methods in this class take their index
  /// as a plain int with no range check in managed code.
  /// </summary>
  public int getSelectionCount() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectionCount(swigCPtr);
  }

  /// <summary>
  /// The Shape wrapper is built before the pending check. If the native side queued an exception,
  /// that wrapper is discarded and the exception is thrown instead of returned.
  /// </summary>
  public Shape findShapeInSheet(ShapeIdType shapeID, int sheetIndex) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_findShapeInSheet(swigCPtr, ShapeIdType.getCPtr(shapeID), sheetIndex);
    Shape ret = (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Only reads the native answer; enableChartElementSelection is the matching setter and passes
  /// its bool straight through.
  /// </summary>
  public bool canSelectChartElement() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canSelectChartElement(swigCPtr);
  }

  public void enableChartElementSelection(bool enable) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_enableChartElementSelection(swigCPtr, enable);
  }

  /// <summary>
  /// Like getSelectedChartShapeGroup, the chart wrapper is created with ownership false, and a zero
  /// pointer gives null.
  /// </summary>
  public SWIGTYPE_p_quarefen__charts__ChartShape getSelectedChart() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedChart(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_quarefen__charts__ChartShape(cPtr, false);
  }

  /// <summary>
  /// This overload calls entry point __SWIG_0 with only a position and tolerance. The overload
  /// taking a ChartShape calls __SWIG_1. The ChartElementId result is always a non-null wrapper
  /// with ownership true, and any queued native exception is rethrown after it is built.
  /// </summary>
  public ChartElementId getChartElementIdAtPosition(PointF position, float hitTolerance) {
    ChartElementId ret = new ChartElementId(CommonDotNetBEPINVOKE.ShapesSheetEditor_getChartElementIdAtPosition__SWIG_0(swigCPtr, PointF.getCPtr(position), hitTolerance), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Sends the candidate element ID by handle and returns the native bool. A pending native
  /// exception takes precedence over that bool.
  /// </summary>
  public bool isSelectedChartElementParentOf(ChartElementId chartElementId) {
    bool ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedChartElementParentOf(swigCPtr, ChartElementId.getCPtr(chartElementId));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Chart-scoped form of the hit test: the chart is passed by handle through the opaque ChartShape
  /// wrapper's getCPtr, along with the point and the float tolerance.
  /// </summary>
  public ChartElementId getChartElementIdAtPosition(SWIGTYPE_p_quarefen__charts__ChartShape chartShape, PointF position, float hitTolerance) {
    ChartElementId ret = new ChartElementId(CommonDotNetBEPINVOKE.ShapesSheetEditor_getChartElementIdAtPosition__SWIG_1(swigCPtr, SWIGTYPE_p_quarefen__charts__ChartShape.getCPtr(chartShape), PointF.getCPtr(position), hitTolerance), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same argument shape as the chart-scoped getChartElementIdAtPosition, but it calls a separate
  /// native entry point for text elements. The returned wrapper always exists, even when nothing is
  /// hit.
  /// </summary>
  public ChartElementId getTextChartElementIdAtPosition(SWIGTYPE_p_quarefen__charts__ChartShape chartShape, PointF position, float hitTolerance) {
    ChartElementId ret = new ChartElementId(CommonDotNetBEPINVOKE.ShapesSheetEditor_getTextChartElementIdAtPosition(swigCPtr, SWIGTYPE_p_quarefen__charts__ChartShape.getCPtr(chartShape), PointF.getCPtr(position), hitTolerance), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns the hit chart element as a Shape rather than an ID. A zero pointer becomes null before
  /// the pending check runs.
  /// </summary>
  public Shape getChartElementShapeAtPosition(SWIGTYPE_p_quarefen__charts__ChartShape chartShape, PointF position, float hitTolerance) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getChartElementShapeAtPosition(swigCPtr, SWIGTYPE_p_quarefen__charts__ChartShape.getCPtr(chartShape), PointF.getCPtr(position), hitTolerance);
    Shape ret = (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Two overloads map to __SWIG_0, which takes an explicit chart, and __SWIG_1, which takes no
  /// chart argument. Both return null for a zero pointer and rethrow a pending native exception.
  /// </summary>
  public Shape getChartNestedShapeAtPosition(SWIGTYPE_p_quarefen__charts__ChartShape chartShape, PointF position, float hitTolerance) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getChartNestedShapeAtPosition__SWIG_0(swigCPtr, SWIGTYPE_p_quarefen__charts__ChartShape.getCPtr(chartShape), PointF.getCPtr(position), hitTolerance);
    Shape ret = (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Shape getChartNestedShapeAtPosition(PointF position, float hitTolerance) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getChartNestedShapeAtPosition__SWIG_1(swigCPtr, PointF.getCPtr(position), hitTolerance);
    Shape ret = (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Sheet-level hit test taking a point, sheet index and tolerance. The getFirst* methods below
  /// share this argument list and result handling but call different native entry points.
  /// </summary>
  public Shape getShape(PointF position, int sheetIndex, float hitTolerance) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getShape(swigCPtr, PointF.getCPtr(position), sheetIndex, hitTolerance);
    Shape ret = (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Shape getFirstShape(PointF position, int sheetIndex, float hitTolerance) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getFirstShape(swigCPtr, PointF.getCPtr(position), sheetIndex, hitTolerance);
    Shape ret = (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Calls its own native entry point; the managed side only forwards the same three arguments as
  /// getFirstShape and applies the same null and exception handling.
  /// </summary>
  public Shape getFirstShapeIgnoringCompoundShapes(PointF position, int sheetIndex, float hitTolerance) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getFirstShapeIgnoringCompoundShapes(swigCPtr, PointF.getCPtr(position), sheetIndex, hitTolerance);
    Shape ret = (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Shape getFirstTextShape(PointF position, int sheetIndex, float hitTolerance) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getFirstTextShape(swigCPtr, PointF.getCPtr(position), sheetIndex, hitTolerance);
    Shape ret = (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Null when the native call finds nothing at the point; otherwise the Shape wrapper is created
  /// with ownership true.
  /// </summary>
  public Shape getFirstHittableText(PointF position, int sheetIndex, float hitTolerance) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getFirstHittableText(swigCPtr, PointF.getCPtr(position), sheetIndex, hitTolerance);
    Shape ret = (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Virtual hit test, so a subclass can change how a click picks a shape for multi-selection while
  /// keeping the same null-for-miss contract.
  /// </summary>
  public virtual Shape getShapeForMultipleSelection(PointF position, int sheetIndex, float hitTolerance) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getShapeForMultipleSelection(swigCPtr, PointF.getCPtr(position), sheetIndex, hitTolerance);
    Shape ret = (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Tests a specific Shape against the current chart-element selection. The shape is passed by
  /// handle, so a null Shape depends on Shape.getCPtr's handling.
  /// </summary>
  public bool isShapeSelectedChartElement(Shape shape) {
    bool ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_isShapeSelectedChartElement(swigCPtr, Shape.getCPtr(shape));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Static: it needs no editor instance, so no swigCPtr is sent and only the shape's handle
  /// crosses to native code.
  /// </summary>
  public static bool isShapeChartElement(Shape shape) {
    bool ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_isShapeChartElement(Shape.getCPtr(shape));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Virtual region query returning a ShapeVector that is always non-null, because the wrapper is
  /// constructed unconditionally with ownership true.
  /// </summary>
  public virtual ShapeVector getShapesInRect(RectF rect, int sheetIndex) {
    ShapeVector ret = new ShapeVector(CommonDotNetBEPINVOKE.ShapesSheetEditor_getShapesInRect(swigCPtr, RectF.getCPtr(rect), sheetIndex), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Replaces the native chart-element selection with the given ID. A native failure arrives as a
  /// rethrown pending exception.
  /// </summary>
  public void selectChartElement(ChartElementId chartElementID) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_selectChartElement(swigCPtr, ChartElementId.getCPtr(chartElementID));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Always returns a ChartElementId wrapper, so use hasChartElementSelection to tell whether
  /// anything is selected.
  /// </summary>
  public ChartElementId getSelectedChartElementId() {
    return new ChartElementId(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedChartElementId(swigCPtr), true);
  }

  public bool hasChartElementSelection() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_hasChartElementSelection(swigCPtr);
  }

  public void clearChartElementSelection() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_clearChartElementSelection(swigCPtr);
  }

  public bool hasChartSelection() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_hasChartSelection(swigCPtr);
  }

  /// <summary>
  /// selectShape and addShapeSelection are virtual and take an ID plus sheet index. Both rethrow a
  /// pending native exception after the call.
  /// </summary>
  public virtual void selectShape(ShapeIdType shapeID, int sheetIndex) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_selectShape(swigCPtr, ShapeIdType.getCPtr(shapeID), sheetIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void addShapeSelection(ShapeIdType shapeID, int sheetIndex) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_addShapeSelection(swigCPtr, ShapeIdType.getCPtr(shapeID), sheetIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Three overloads map to __SWIG_0 (by ID and sheet), __SWIG_1 (by selection index) and __SWIG_2
  /// (no arguments). Only the ID form checks for a pending exception.
  /// </summary>
  public void removeShapeSelection(ShapeIdType shapeID, int sheetIndex) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_removeShapeSelection__SWIG_0(swigCPtr, ShapeIdType.getCPtr(shapeID), sheetIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Virtual index-based removal, so a subclass can override this overload without touching the
  /// ID-based one.
  /// </summary>
  public virtual void removeShapeSelection(int selIndex) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_removeShapeSelection__SWIG_1(swigCPtr, selIndex);
  }

  /// <summary>
  /// Argument-free form, the __SWIG_2 entry point. It returns void and performs no
  /// pending-exception check.
  /// </summary>
  public void removeShapeSelection() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_removeShapeSelection__SWIG_2(swigCPtr);
  }

  public bool isSelected(ShapeIdType shapeID, int sheetIndex) {
    bool ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelected(swigCPtr, ShapeIdType.getCPtr(shapeID), sheetIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns the native int unchanged after the pending check. How a shape that is not selected is
  /// reported is left to the native side.
  /// </summary>
  public int getSelectionIndex(ShapeIdType shapeID, int sheetIndex) {
    int ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectionIndex(swigCPtr, ShapeIdType.getCPtr(shapeID), sheetIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The ID-and-sheet tests from here to isShapeConnector each send the ID by handle and rethrow a
  /// pending native exception before returning their bool.
  /// </summary>
  public bool isShapeMovable(ShapeIdType shapeID, int sheetIndex) {
    bool ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_isShapeMovable(swigCPtr, ShapeIdType.getCPtr(shapeID), sheetIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool isShapeResizable(ShapeIdType shapeID, int sheetIndex) {
    bool ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_isShapeResizable(swigCPtr, ShapeIdType.getCPtr(shapeID), sheetIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool isShapeRotatable(ShapeIdType shapeID, int sheetIndex) {
    bool ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_isShapeRotatable(swigCPtr, ShapeIdType.getCPtr(shapeID), sheetIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool isShapeLine(ShapeIdType shapeID, int sheetIndex) {
    bool ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_isShapeLine(swigCPtr, ShapeIdType.getCPtr(shapeID), sheetIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool isShapeConnector(ShapeIdType shapeID, int sheetIndex) {
    bool ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_isShapeConnector(swigCPtr, ShapeIdType.getCPtr(shapeID), sheetIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Index-based test taking the same selIndex as getSelectedShape. It makes no pending-exception
  /// check.
  /// </summary>
  public bool isSelectedShapeGroup(int selIndex) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedShapeGroup(swigCPtr, selIndex);
  }

  /// <summary>
  /// The isSelectionInside* queries take no arguments and return the native bool directly, without
  /// a pending-exception check.
  /// </summary>
  public bool isSelectionInsideGroup() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectionInsideGroup(swigCPtr);
  }

  public bool isSelectionInsideChart() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectionInsideChart(swigCPtr);
  }

  public bool isEditingTextOfChartElement() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isEditingTextOfChartElement(swigCPtr);
  }

  public bool isNestedShapeSelectionInsideChart() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isNestedShapeSelectionInsideChart(swigCPtr);
  }

  public bool isSelectionInsideCompoundShape() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectionInsideCompoundShape(swigCPtr);
  }

  public bool isSelectionInsideChartGroup() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectionInsideChartGroup(swigCPtr);
  }

  /// <summary>
  /// Selection-index counterparts of the ID-based tests above. None of these checks for a pending
  /// exception, so they return whatever bool the native call gives.
  /// </summary>
  public bool isSelectedShapeResizable(int selIndex) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedShapeResizable(swigCPtr, selIndex);
  }

  public bool isSelectedShapeMovable(int selIndex) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedShapeMovable(swigCPtr, selIndex);
  }

  public bool isSelectedShapeRotatable(int selIndex) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedShapeRotatable(swigCPtr, selIndex);
  }

  public bool isSelectedShapeLine(int selIndex) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedShapeLine(swigCPtr, selIndex);
  }

  public bool isSelectedShapeConnector(int selIndex) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedShapeConnector(swigCPtr, selIndex);
  }

  /// <summary>
  /// Chart-element capability queries take no index because they apply to the current chart-element
  /// selection. Each returns the native bool unchanged.
  /// </summary>
  public bool isSelectedChartElementResizable() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedChartElementResizable(swigCPtr);
  }

  public bool isSelectedChartElementMovable() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedChartElementMovable(swigCPtr);
  }

  public bool isSelectedChartElementRotatable() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedChartElementRotatable(swigCPtr);
  }

  /// <summary>
  /// Unlike isSelectedShapeChart, which takes a selIndex, this asks only about the sole selected
  /// shape and takes no argument.
  /// </summary>
  public bool isTheOnlySelectedShapeChart() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isTheOnlySelectedShapeChart(swigCPtr);
  }

  public bool isSelectedShapeChart(int selIndex) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedShapeChart(swigCPtr, selIndex);
  }

  public bool isSelectedShapePicture(int selIndex) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedShapePicture(swigCPtr, selIndex);
  }

  /// <summary>
  /// isSelectedShapeFilled and isSelectedShapeStroked share the index-based pattern and return the
  /// native bool without a pending-exception check.
  /// </summary>
  public bool isSelectedShapeFilled(int selIndex) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedShapeFilled(swigCPtr, selIndex);
  }

  public bool isSelectedShapeStroked(int selIndex) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedShapeStroked(swigCPtr, selIndex);
  }

  /// <summary>
  /// Virtual, so a subclass can add conditions to movability of the whole selection, separate from
  /// the per-shape isSelectedShapeMovable.
  /// </summary>
  public virtual bool isSelectionMovable() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectionMovable(swigCPtr);
  }

  /// <summary>
  /// Answers for the whole selection, while isSelectedShapeAspectRatioLocked reads a single value.
  /// The setter applies its bool through one native call with no pending check.
  /// </summary>
  public bool selectionHasSameAspectRatioLock() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_selectionHasSameAspectRatioLock(swigCPtr);
  }

  public bool isSelectedShapeAspectRatioLocked() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isSelectedShapeAspectRatioLocked(swigCPtr);
  }

  public void setSelectedShapesAspectRatioLocked(bool locked) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setSelectedShapesAspectRatioLocked(swigCPtr, locked);
  }

  /// <summary>
  /// Two overloads exist. This one (__SWIG_0) returns a new RectF with ownership true. The virtual
  /// one (__SWIG_1) returns void, so its result can only reach the caller through the frame and
  /// transform objects passed to it.
  /// </summary>
  public RectF getSelectedShapeRootFrame() {
    return new RectF(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeRootFrame__SWIG_0(swigCPtr), true);
  }

  /// <summary>
  /// The caller supplies the RectF and Matrix3 wrappers; their native objects are sent by handle,
  /// and a pending native exception is rethrown afterwards.
  /// </summary>
  public virtual void getSelectedShapeRootFrame(RectF frame, Matrix3 transform) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeRootFrame__SWIG_1(swigCPtr, RectF.getCPtr(frame), Matrix3.getCPtr(transform));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// These frame getters build a fresh RectF with ownership true on every call and perform no
  /// pending-exception check.
  /// </summary>
  public RectF getSelectedChartShapeGroupFrame() {
    return new RectF(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedChartShapeGroupFrame(swigCPtr), true);
  }

  public RectF getSelectedChartFrame() {
    return new RectF(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedChartFrame(swigCPtr), true);
  }

  /// <summary>
  /// The index-based frame has the same two-overload split as getSelectedShapeRootFrame: this one
  /// returns a RectF, and the virtual one fills caller-supplied frame and transform objects.
  /// </summary>
  public RectF getSelectedShapeFrame(int selIndex) {
    return new RectF(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeFrame__SWIG_0(swigCPtr, selIndex), true);
  }

  public virtual void getSelectedShapeFrame(int selIndex, RectF frame, Matrix3 transform) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeFrame__SWIG_1(swigCPtr, selIndex, RectF.getCPtr(frame), Matrix3.getCPtr(transform));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public RectF getSelectedShapesFrame() {
    return new RectF(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapesFrame(swigCPtr), true);
  }

  /// <summary>
  /// getSelectedTextFrame and getSelectedTextArea call separate native entry points and each return
  /// a new RectF wrapper.
  /// </summary>
  public RectF getSelectedTextFrame() {
    return new RectF(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedTextFrame(swigCPtr), true);
  }

  public RectF getSelectedTextArea() {
    return new RectF(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedTextArea(swigCPtr), true);
  }

  /// <summary>
  /// Virtual out-parameter form (__SWIG_0) of the crop picture frame. The argument-free
  /// cropModeGetPictureFrame calls __SWIG_1 and returns a RectF instead.
  /// </summary>
  public virtual void cropModeGetPictureFrame(RectF frame, Matrix3 transform) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_cropModeGetPictureFrame__SWIG_0(swigCPtr, RectF.getCPtr(frame), Matrix3.getCPtr(transform));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The method name is used as it stands. It returns a SameSizePositionRotation wrapper with
  /// ownership true and never null.
  /// </summary>
  public SameSizePositionRotation selectionHasSameSameSizePositionRotation() {
    return new SameSizePositionRotation(CommonDotNetBEPINVOKE.ShapesSheetEditor_selectionHasSameSameSizePositionRotation(swigCPtr), true);
  }

  /// <summary>
  /// Returns a SizeAndOffsetPair built with ownership true. The setCrop* methods below set width,
  /// height and offset individually.
  /// </summary>
  public SizeAndOffsetPair getCropPictureFrameSizeAndOffsetToAnchor() {
    return new SizeAndOffsetPair(CommonDotNetBEPINVOKE.ShapesSheetEditor_getCropPictureFrameSizeAndOffsetToAnchor(swigCPtr), true);
  }

  /// <summary>
  /// Both handle getters return a PointFVector with ownership true. The index passed to
  /// applyAdjustmentHandle and applyTextWarpAdjHandle is sent as a plain int with no managed range
  /// check.
  /// </summary>
  public PointFVector getSelectedShapeAdjustmentHandles() {
    return new PointFVector(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeAdjustmentHandles(swigCPtr), true);
  }

  public PointFVector getSelectedShapeTextWarpAdjHandles() {
    return new PointFVector(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeTextWarpAdjHandles(swigCPtr), true);
  }

  public bool canChangePicture() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canChangePicture(swigCPtr);
  }

  /// <summary>
  /// Each crop setter sends one float through a single native call with no pending-exception check.
  /// </summary>
  public void setCropPictureWidth(float width) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setCropPictureWidth(swigCPtr, width);
  }

  public void setCropPictureHeight(float heigth) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setCropPictureHeight(swigCPtr, heigth);
  }

  public void setCropPictureOffsetX(float offsetX) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setCropPictureOffsetX(swigCPtr, offsetX);
  }

  public void setCropPictureOffsetY(float offsetY) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setCropPictureOffsetY(swigCPtr, offsetY);
  }

  /// <summary>
  /// The anchor setters follow the same pattern. For left and top, the virtual
  /// canSetCropShapeAnchorLeft and canSetCropShapeAnchorTop queries return the native answer.
  /// </summary>
  public void setCropShapeAnchorWidth(float width) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setCropShapeAnchorWidth(swigCPtr, width);
  }

  public void setCropShapeAnchorHeight(float height) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setCropShapeAnchorHeight(swigCPtr, height);
  }

  public void setCropShapeAnchorLeft(float left) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setCropShapeAnchorLeft(swigCPtr, left);
  }

  public void setCropShapeAnchorTop(float top) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setCropShapeAnchorTop(swigCPtr, top);
  }

  public virtual bool canSetCropShapeAnchorLeft() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canSetCropShapeAnchorLeft(swigCPtr);
  }

  public virtual bool canSetCropShapeAnchorTop() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canSetCropShapeAnchorTop(swigCPtr);
  }

  /// <summary>
  /// Opacity travels as a uint percentage, so negative values are ruled out by the type. The value
  /// is passed unchanged both ways.
  /// </summary>
  public uint getCropPictureOpacity() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_getCropPictureOpacity(swigCPtr);
  }

  public bool canSetCropPictureOpacity() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canSetCropPictureOpacity(swigCPtr);
  }

  public void setCropPictureOpacity(uint opacityPercentage) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setCropPictureOpacity(swigCPtr, opacityPercentage);
  }

  /// <summary>
  /// Overrides TextSheetEditor, so starting and ending text editing through the base type run the
  /// shapes editor's native versions.
  /// </summary>
  public override void startTextEditing() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_startTextEditing(swigCPtr);
  }

  public override void endTextEditing() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_endTextEditing(swigCPtr);
  }

  /// <summary>
  /// finishTextEditing and finishShapeEditing are virtual, argument-free native calls with no
  /// pending-exception check.
  /// </summary>
  public virtual void finishTextEditing() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_finishTextEditing(swigCPtr);
  }

  public virtual void finishShapeEditing() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_finishShapeEditing(swigCPtr);
  }

  /// <summary>
  /// The change-batch calls carry only swigCPtr, so the batch belongs to this native editor and not
  /// to any managed object. commitChanges returns the native bool, and all four members are
  /// virtual.
  /// </summary>
  public virtual void beginChanges() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_beginChanges(swigCPtr);
  }

  public virtual bool commitChanges() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_commitChanges(swigCPtr);
  }

  public virtual void cancelChanges() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_cancelChanges(swigCPtr);
  }

  public virtual bool isPerformingChanges() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isPerformingChanges(swigCPtr);
  }

  /// <summary>
  /// The structural edits from groupSelection to duplicateSelectedShapes are virtual and report
  /// their outcome only through the returned bool. No pending-exception check follows them.
  /// </summary>
  public virtual bool groupSelection() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_groupSelection(swigCPtr);
  }

  public virtual bool ungroupSelection() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_ungroupSelection(swigCPtr);
  }

  public virtual bool deleteSelectedShapes() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_deleteSelectedShapes(swigCPtr);
  }

  public virtual bool cutSelectedShapes() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_cutSelectedShapes(swigCPtr);
  }

  public virtual bool canDeleteSelectedShapes() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canDeleteSelectedShapes(swigCPtr);
  }

  public virtual bool duplicateSelectedShapes() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_duplicateSelectedShapes(swigCPtr);
  }

  /// <summary>
  /// getNextShape and getPreviousShape return null for a zero native pointer; otherwise the Shape
  /// wrapper is created with ownership true.
  /// </summary>
  public Shape getNextShape(int sheetIndex) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getNextShape(swigCPtr, sheetIndex);
    return (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
  }

  public Shape getPreviousShape(int sheetIndex) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getPreviousShape(swigCPtr, sheetIndex);
    return (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
  }

  /// <summary>
  /// Sends the Hyperlink by handle and returns the native bool. Unlike followHyperlink, it makes no
  /// pending-exception check.
  /// </summary>
  public virtual bool setShapeHyperlink(Hyperlink hyperlink) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_setShapeHyperlink(swigCPtr, Hyperlink.getCPtr(hyperlink));
  }

  public virtual bool removeShapeHyperlink() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_removeShapeHyperlink(swigCPtr);
  }

  /// <summary>
  /// Overrides the TextSheetEditor member and, unlike setShapeHyperlink, rethrows a queued native
  /// exception.
  /// </summary>
  public override void followHyperlink(HyperlinkLocation hyperlink) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_followHyperlink(swigCPtr, HyperlinkLocation.getCPtr(hyperlink));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool hasEditableTextShapeInSelection() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_hasEditableTextShapeInSelection(swigCPtr);
  }

  public bool hasShapeWithEditableTextPropertiesInSelection() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_hasShapeWithEditableTextPropertiesInSelection(swigCPtr);
  }

  public bool selectionHasSameTextVerticalAlignment() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_selectionHasSameTextVerticalAlignment(swigCPtr);
  }

  /// <summary>
  /// The native int is cast straight to VerticalTextAlignment. C# allows any int in that cast, so a
  /// value with no named member still comes back as an enum value without error.
  /// </summary>
  public VerticalTextAlignment getTextVerticalAlignment() {
    return (VerticalTextAlignment)CommonDotNetBEPINVOKE.ShapesSheetEditor_getTextVerticalAlignment(swigCPtr);
  }

  /// <summary>
  /// The enum is sent as its int value, the reverse of getTextVerticalAlignment's cast.
  /// </summary>
  public void setTextVerticalAlignment(VerticalTextAlignment align) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setTextVerticalAlignment(swigCPtr, (int)align);
  }

  /// <summary>
  /// Four overloads choose an entry point by which optional arguments are given: clipRect and
  /// effects flag → __SWIG_0, clipRect only → __SWIG_1, effects flag only → __SWIG_2, neither →
  /// __SWIG_3. Each returns a new MSRect after the pending check.
  /// </summary>
  public MSRect calculateBitmapRectForSelectedShapes(Matrix3 grMatrix, MSRect clipRect, bool includeShapeEffects) {
    MSRect ret = new MSRect(CommonDotNetBEPINVOKE.ShapesSheetEditor_calculateBitmapRectForSelectedShapes__SWIG_0(swigCPtr, Matrix3.getCPtr(grMatrix), MSRect.getCPtr(clipRect), includeShapeEffects), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public MSRect calculateBitmapRectForSelectedShapes(Matrix3 grMatrix, MSRect clipRect) {
    MSRect ret = new MSRect(CommonDotNetBEPINVOKE.ShapesSheetEditor_calculateBitmapRectForSelectedShapes__SWIG_1(swigCPtr, Matrix3.getCPtr(grMatrix), MSRect.getCPtr(clipRect)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public MSRect calculateBitmapRectForSelectedShapes(Matrix3 grMatrix, bool includeShapeEffects) {
    MSRect ret = new MSRect(CommonDotNetBEPINVOKE.ShapesSheetEditor_calculateBitmapRectForSelectedShapes__SWIG_2(swigCPtr, Matrix3.getCPtr(grMatrix), includeShapeEffects), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public MSRect calculateBitmapRectForSelectedShapes(Matrix3 grMatrix) {
    MSRect ret = new MSRect(CommonDotNetBEPINVOKE.ShapesSheetEditor_calculateBitmapRectForSelectedShapes__SWIG_3(swigCPtr, Matrix3.getCPtr(grMatrix)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Two overloads: with clipRect → __SWIG_0, without → __SWIG_1. Both return an MSRect with
  /// ownership true and rethrow pending native exceptions.
  /// </summary>
  public MSRect calculateBitmapRectForCroppedPicture(Matrix3 grMatrix, MSRect clipRect) {
    MSRect ret = new MSRect(CommonDotNetBEPINVOKE.ShapesSheetEditor_calculateBitmapRectForCroppedPicture__SWIG_0(swigCPtr, Matrix3.getCPtr(grMatrix), MSRect.getCPtr(clipRect)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public MSRect calculateBitmapRectForCroppedPicture(Matrix3 grMatrix) {
    MSRect ret = new MSRect(CommonDotNetBEPINVOKE.ShapesSheetEditor_calculateBitmapRectForCroppedPicture__SWIG_1(swigCPtr, Matrix3.getCPtr(grMatrix)), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns an SkBitmapWrapper created with ownership true. bitmapScale is sent unchanged, and no
  /// pending check follows.
  /// </summary>
  public SkBitmapWrapper drawSelectedShapesAsPicture(float bitmapScale) {
    return new SkBitmapWrapper(CommonDotNetBEPINVOKE.ShapesSheetEditor_drawSelectedShapesAsPicture(swigCPtr, bitmapScale), true);
  }

  /// <summary>
  /// The native string is marshalled to a managed string by the interop layer; nothing here checks
  /// it.
  /// </summary>
  public string getOriginalPictureFileExtension() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_getOriginalPictureFileExtension(swigCPtr);
  }

  /// <summary>
  /// String here is quarefen.wordbe.String, from the using alias, not System.String. A plain string
  /// argument binds to the other saveOriginalPicture overload, which calls __SWIG_1.
  /// </summary>
  public void saveOriginalPicture(String fileName) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_saveOriginalPicture(swigCPtr, String.getCPtr(fileName));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool selectedShapeHasSVGData() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_selectedShapeHasSVGData(swigCPtr);
  }

  /// <summary>
  /// Two overloads: one writes through a quarefen.wordbe.String fileName (__SWIG_0), the other into
  /// a native ostringstream wrapper (__SWIG_1). Both rethrow a pending native exception.
  /// </summary>
  public void copySelectedShapeSVGData(String fileName) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_copySelectedShapeSVGData__SWIG_0(swigCPtr, String.getCPtr(fileName));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void copySelectedShapeSVGData(SWIGTYPE_p_std__ostringstream stream) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_copySelectedShapeSVGData__SWIG_1(swigCPtr, SWIGTYPE_p_std__ostringstream.getCPtr(stream));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns the SVG text as a managed string with no pending-exception check. Test
  /// selectedShapeHasSVGData separately when needed.
  /// </summary>
  public string getSelectedShapesAsSvg() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapesAsSvg(swigCPtr);
  }

  public bool shouldDrawSelectedTextAsPicture() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_shouldDrawSelectedTextAsPicture(swigCPtr);
  }

  /// <summary>
  /// Like drawSelectedShapesAsPicture, returns an owning SkBitmapWrapper for the given scale with
  /// no pending check. shouldDrawSelectedTextAsPicture is the matching query.
  /// </summary>
  public SkBitmapWrapper drawSelectedTextAsPicture(float bitmapScale) {
    return new SkBitmapWrapper(CommonDotNetBEPINVOKE.ShapesSheetEditor_drawSelectedTextAsPicture(swigCPtr, bitmapScale), true);
  }

  /// <summary>
  /// pixels is a raw pointer to a buffer owned by the caller and passed straight through with width
  /// and height. Nothing here checks the buffer's size, so it must stay valid and match those
  /// dimensions for the whole call.
  /// </summary>
  public void drawSelectedShapes(IntPtr pixels, int width, int height, Matrix3 grMatrix, DisplayInfo displayInfo, bool drawShapeEffects) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_drawSelectedShapes__SWIG_0(swigCPtr, pixels, width, height, Matrix3.getCPtr(grMatrix), DisplayInfo.getCPtr(displayInfo), drawShapeEffects);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Without the effects flag this overload calls __SWIG_1. With a cancelator, the overloads below
  /// call __SWIG_2 (with the effects flag) and __SWIG_3 (without it).
  /// </summary>
  public void drawSelectedShapes(IntPtr pixels, int width, int height, Matrix3 grMatrix, DisplayInfo displayInfo) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_drawSelectedShapes__SWIG_1(swigCPtr, pixels, width, height, Matrix3.getCPtr(grMatrix), DisplayInfo.getCPtr(displayInfo));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// drawInsertedShape has the same buffer contract and the same effects/no-effects overload split
  /// (__SWIG_0 and __SWIG_1) as drawSelectedShapes.
  /// </summary>
  public void drawInsertedShape(IntPtr pixels, int width, int height, Matrix3 grMatrix, DisplayInfo displayInfo, bool drawShapeEffects) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_drawInsertedShape__SWIG_0(swigCPtr, pixels, width, height, Matrix3.getCPtr(grMatrix), DisplayInfo.getCPtr(displayInfo), drawShapeEffects);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void drawInsertedShape(IntPtr pixels, int width, int height, Matrix3 grMatrix, DisplayInfo displayInfo) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_drawInsertedShape__SWIG_1(swigCPtr, pixels, width, height, Matrix3.getCPtr(grMatrix), DisplayInfo.getCPtr(displayInfo));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Single form with no effects flag. It uses the same raw pixel buffer, matrix and DisplayInfo
  /// handles as the other draw calls.
  /// </summary>
  public void drawSelectedShapeCrop(IntPtr pixels, int width, int height, Matrix3 grMatrix, DisplayInfo displayInfo) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_drawSelectedShapeCrop(swigCPtr, pixels, width, height, Matrix3.getCPtr(grMatrix), DisplayInfo.getCPtr(displayInfo));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The cancelator is passed by handle through IDrawingCancelator.getCPtr. The caller must keep it
  /// alive until this call returns.
  /// </summary>
  public void drawSelectedShapes(IntPtr pixels, int width, int height, Matrix3 grMatrix, DisplayInfo displayInfo, IDrawingCancelator cancellator, bool drawShapeEffects) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_drawSelectedShapes__SWIG_2(swigCPtr, pixels, width, height, Matrix3.getCPtr(grMatrix), DisplayInfo.getCPtr(displayInfo), IDrawingCancelator.getCPtr(cancellator), drawShapeEffects);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void drawSelectedShapes(IntPtr pixels, int width, int height, Matrix3 grMatrix, DisplayInfo displayInfo, IDrawingCancelator cancellator) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_drawSelectedShapes__SWIG_3(swigCPtr, pixels, width, height, Matrix3.getCPtr(grMatrix), DisplayInfo.getCPtr(displayInfo), IDrawingCancelator.getCPtr(cancellator));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// numbering is sent as its int value and color by handle. The preview bitmap is returned with
  /// ownership true after the pending check.
  /// </summary>
  public virtual SkBitmapWrapper previewNumbering(NumberingScheme numbering, int startNumber, DrawMLColor color, int imageWidth, int imageHeight) {
    SkBitmapWrapper ret = new SkBitmapWrapper(CommonDotNetBEPINVOKE.ShapesSheetEditor_previewNumbering(swigCPtr, (int)numbering, startNumber, DrawMLColor.getCPtr(color), imageWidth, imageHeight), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual SkBitmapWrapper previewBullet(BulletScheme scheme, DrawMLColor color, int imageWidth, int imageHeight) {
    SkBitmapWrapper ret = new SkBitmapWrapper(CommonDotNetBEPINVOKE.ShapesSheetEditor_previewBullet(swigCPtr, BulletScheme.getCPtr(scheme), DrawMLColor.getCPtr(color), imageWidth, imageHeight), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Pairs with previewCustomBulletForSelection, which makes no pending-exception check, unlike
  /// previewBullet and previewNumbering.
  /// </summary>
  public bool shouldPreviewCustomBulletForSelection() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_shouldPreviewCustomBulletForSelection(swigCPtr);
  }

  public virtual SkBitmapWrapper previewCustomBulletForSelection(int imageWidth, int imageHeight) {
    return new SkBitmapWrapper(CommonDotNetBEPINVOKE.ShapesSheetEditor_previewCustomBulletForSelection(swigCPtr, imageWidth, imageHeight), true);
  }

  /// <summary>
  /// dataSize is sent as given, not taken from imageData.Length, so the caller must keep the two
  /// consistent. The mime string and image dimensions pass through unchanged.
  /// </summary>
  public virtual SkBitmapWrapper previewBulletPicture(byte[] imageData, uint dataSize, string mime, int imageWidth, int imageHeight) {
    SkBitmapWrapper ret = new SkBitmapWrapper(CommonDotNetBEPINVOKE.ShapesSheetEditor_previewBulletPicture(swigCPtr, imageData, dataSize, mime, imageWidth, imageHeight), true);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The crop-mode queries and the virtual cropModeStart, cropModeEnd, cropModeFill and cropModeFit
  /// calls take no arguments; all crop state stays native.
  /// </summary>
  public bool isCropModeApplicable() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isCropModeApplicable(swigCPtr);
  }

  public bool isCropToShapeApplicable() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isCropToShapeApplicable(swigCPtr);
  }

  public bool isCropModeActive() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isCropModeActive(swigCPtr);
  }

  public virtual bool cropModeStart() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_cropModeStart(swigCPtr);
  }

  public virtual void cropModeEnd() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_cropModeEnd(swigCPtr);
  }

  public virtual bool cropModeFill() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_cropModeFill(swigCPtr);
  }

  public virtual bool cropModeFit() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_cropModeFit(swigCPtr);
  }

  /// <summary>
  /// Sends the ratio as two floats, x and y, and returns the native bool with no pending-exception
  /// check.
  /// </summary>
  public virtual bool cropModeSetAspectRatio(float x, float y) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_cropModeSetAspectRatio(swigCPtr, x, y);
  }

  /// <summary>
  /// ShapeType is sent as its int value. The method returns void and has no pending check.
  /// </summary>
  public virtual void cropToShape(ShapeType type) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_cropToShape(swigCPtr, (int)type);
  }

  public RectF cropModeGetPictureFrame() {
    return new RectF(CommonDotNetBEPINVOKE.ShapesSheetEditor_cropModeGetPictureFrame__SWIG_1(swigCPtr), true);
  }

  /// <summary>
  /// Another argument-free crop frame getter that returns a new RectF with ownership true.
  /// </summary>
  public RectF cropModeGetPictureFrameWithTransformToParent() {
    return new RectF(CommonDotNetBEPINVOKE.ShapesSheetEditor_cropModeGetPictureFrameWithTransformToParent(swigCPtr), true);
  }

  /// <summary>
  /// offset is sent by handle, and a pending native exception is rethrown.
  /// </summary>
  public void cropModeChangePicturePosition(PointF offset) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_cropModeChangePicturePosition(swigCPtr, PointF.getCPtr(offset));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Two overloads: with keepAspectRatio → __SWIG_0, without → __SWIG_1. Both send anchor and
  /// offset by handle and rethrow pending exceptions.
  /// </summary>
  public void cropModeResizePicture(PointF anchor, PointF offset, bool keepAspectRatio) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_cropModeResizePicture__SWIG_0(swigCPtr, PointF.getCPtr(anchor), PointF.getCPtr(offset), keepAspectRatio);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void cropModeResizePicture(PointF anchor, PointF offset) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_cropModeResizePicture__SWIG_1(swigCPtr, PointF.getCPtr(anchor), PointF.getCPtr(offset));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool isCropModeResizePictureSnapped() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isCropModeResizePictureSnapped(swigCPtr);
  }

  /// <summary>
  /// The can* checks here are plain native bools. The four virtual reorder methods below also
  /// return bool and make no pending check.
  /// </summary>
  public bool canBringSelectedShapesForward() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canBringSelectedShapesForward(swigCPtr);
  }

  public bool canSendSelectedShapesBackward() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canSendSelectedShapesBackward(swigCPtr);
  }

  public virtual bool bringSelectedShapesToFront() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_bringSelectedShapesToFront(swigCPtr);
  }

  public virtual bool sendSelectedShapesToBack() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_sendSelectedShapesToBack(swigCPtr);
  }

  public virtual bool bringSelectedShapesForward() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_bringSelectedShapesForward(swigCPtr);
  }

  public virtual bool sendSelectedShapesBackward() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_sendSelectedShapesBackward(swigCPtr);
  }

  /// <summary>
  /// Overloads without a reference call __SWIG_0, and those with a ShapeAlignmentReference call
  /// __SWIG_1 with the enum sent as int. The same split applies to canDistributeSelectedShapes.
  /// </summary>
  public bool canAlignSelectedShapes() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canAlignSelectedShapes__SWIG_0(swigCPtr);
  }

  public bool canAlignSelectedShapes(ShapeAlignmentReference reference) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canAlignSelectedShapes__SWIG_1(swigCPtr, (int)reference);
  }

  public bool canDistributeSelectedShapes() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canDistributeSelectedShapes__SWIG_0(swigCPtr);
  }

  public bool canDistributeSelectedShapes(ShapeAlignmentReference reference) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canDistributeSelectedShapes__SWIG_1(swigCPtr, (int)reference);
  }

  public bool canUseShapeAlignmentReference(ShapeAlignmentReference reference) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canUseShapeAlignmentReference(swigCPtr, (int)reference);
  }

  /// <summary>
  /// Both reference getters cast the native int back to ShapeAlignmentReference but call different
  /// native entry points; setShapeAlignmentReference writes through the plain getter's entry point.
  /// </summary>
  public ShapeAlignmentReference getEffectiveShapeAlignmentReference() {
    return (ShapeAlignmentReference)CommonDotNetBEPINVOKE.ShapesSheetEditor_getEffectiveShapeAlignmentReference(swigCPtr);
  }

  /// <summary>
  /// The alignment and distribution enums are sent as int, and the native bool is returned
  /// unchanged.
  /// </summary>
  public bool alignSelectedShapes(ShapeAlignment alignment) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_alignSelectedShapes(swigCPtr, (int)alignment);
  }

  public bool distributeSelectedShapes(ShapeDistribution distribution) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_distributeSelectedShapes(swigCPtr, (int)distribution);
  }

  public void setShapeAlignmentReference(ShapeAlignmentReference reference) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setShapeAlignmentReference(swigCPtr, (int)reference);
  }

  public ShapeAlignmentReference getShapeAlignmentReference() {
    return (ShapeAlignmentReference)CommonDotNetBEPINVOKE.ShapesSheetEditor_getShapeAlignmentReference(swigCPtr);
  }

  /// <summary>
  /// The sub-editor getters return null for a zero pointer and otherwise a wrapper with ownership
  /// false. getTextFillEditor reuses IShapeEditor and getTextLineFillEditor reuses IShapeLineEditor
  /// for text fills.
  /// </summary>
  public IShapeEditor getShapeEditor() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getShapeEditor(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new IShapeEditor(cPtr, false);
  }

  public IShapeLineEditor getShapeLineEditor() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getShapeLineEditor(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new IShapeLineEditor(cPtr, false);
  }

  public IShapeEffectsEditor getShapeEffectsEditor() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getShapeEffectsEditor(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new IShapeEffectsEditor(cPtr, false);
  }

  public IShapeEditor getTextFillEditor() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getTextFillEditor(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new IShapeEditor(cPtr, false);
  }

  public IShapeLineEditor getTextLineFillEditor() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getTextLineFillEditor(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new IShapeLineEditor(cPtr, false);
  }

  /// <summary>
  /// Virtual, unlike the other sub-editor getters. It still wraps with ownership false and returns
  /// null for a zero pointer.
  /// </summary>
  public virtual IChartEditor getChartEditor() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getChartEditor(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new IChartEditor(cPtr, false);
  }

  public bool canGroupSelection() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canGroupSelection(swigCPtr);
  }

  public bool canUngroupSelection() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canUngroupSelection(swigCPtr);
  }

  /// <summary>
  /// Two overloads: with withSmartGuides → __SWIG_0, without → __SWIG_1. The offset goes by handle,
  /// and a pending exception is rethrown.
  /// </summary>
  public void changeSelectedShapePosition(PointF offset, bool withSmartGuides) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_changeSelectedShapePosition__SWIG_0(swigCPtr, PointF.getCPtr(offset), withSmartGuides);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void changeSelectedShapePosition(PointF offset) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_changeSelectedShapePosition__SWIG_1(swigCPtr, PointF.getCPtr(offset));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Overloads drop trailing flags in order. Full form → __SWIG_0, no symmetricResize → __SWIG_1,
  /// no keepAspectRatio either → __SWIG_2; the double-coefficient form calls __SWIG_3.
  /// </summary>
  public void resizeSelectedShapes(PointF anchor, int anchorSelectionIndex, PointF offset, bool keepAspectRatio, bool symmetricResize) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_resizeSelectedShapes__SWIG_0(swigCPtr, PointF.getCPtr(anchor), anchorSelectionIndex, PointF.getCPtr(offset), keepAspectRatio, symmetricResize);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void resizeSelectedShapes(PointF anchor, int anchorSelectionIndex, PointF offset, bool keepAspectRatio) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_resizeSelectedShapes__SWIG_1(swigCPtr, PointF.getCPtr(anchor), anchorSelectionIndex, PointF.getCPtr(offset), keepAspectRatio);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void resizeSelectedShapes(PointF anchor, int anchorSelectionIndex, PointF offset) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_resizeSelectedShapes__SWIG_2(swigCPtr, PointF.getCPtr(anchor), anchorSelectionIndex, PointF.getCPtr(offset));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Takes the same anchor, index and offset as the three-argument resize but calls its own native
  /// entry point; it rethrows pending exceptions.
  /// </summary>
  public void resizeSelectedShapesAutoAspect(PointF anchor, int anchorSelectionIndex, PointF offset) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_resizeSelectedShapesAutoAspect(swigCPtr, PointF.getCPtr(anchor), anchorSelectionIndex, PointF.getCPtr(offset));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The increase and decrease calls take one bool per axis and return void with no
  /// pending-exception check.
  /// </summary>
  public void increaseSelectedShapesSize(bool increaseWidth, bool increaseHeight) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_increaseSelectedShapesSize(swigCPtr, increaseWidth, increaseHeight);
  }

  public void decreaseSelectedShapesSize(bool decreaseWidth, bool decreaseHeight) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_decreaseSelectedShapesSize(swigCPtr, decreaseWidth, decreaseHeight);
  }

  /// <summary>
  /// Coefficient form sends widthCoefficient and heightCoefficient as doubles through __SWIG_3 with
  /// no pending check.
  /// </summary>
  public void resizeSelectedShapes(double widthCoefficient, double heightCoefficient) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_resizeSelectedShapes__SWIG_3(swigCPtr, widthCoefficient, heightCoefficient);
  }

  /// <summary>
  /// Virtual handle-drag rotation (__SWIG_0) with a pending check. The int-degrees overload
  /// (__SWIG_1) has neither virtual dispatch nor a check.
  /// </summary>
  public virtual void rotateSelectedShapes(PointF rotationHandlePosition, int selectionIndex) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_rotateSelectedShapes__SWIG_0(swigCPtr, PointF.getCPtr(rotationHandlePosition), selectionIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void rotateSelectedShapes(int degrees) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_rotateSelectedShapes__SWIG_1(swigCPtr, degrees);
  }

  /// <summary>
  /// flipH and flipV are sent as two separate bools in one native call.
  /// </summary>
  public void setSelectedShapesFlip(bool flipH, bool flipV) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setSelectedShapesFlip(swigCPtr, flipH, flipV);
  }

  /// <summary>
  /// The handle index and offset are sent unchanged. The text-warp variant below follows the same
  /// pattern with its own entry point.
  /// </summary>
  public void applyAdjustmentHandle(int handleIndex, PointF offset) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_applyAdjustmentHandle(swigCPtr, handleIndex, PointF.getCPtr(offset));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void applyTextWarpAdjHandle(int handleIndex, PointF offset) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_applyTextWarpAdjHandle(swigCPtr, handleIndex, PointF.getCPtr(offset));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The native int is cast to HandleFreedom with the same any-int cast rule as
  /// getTextVerticalAlignment.
  /// </summary>
  public HandleFreedom getTextWrapHandleFreedom(int handleIndex) {
    return (HandleFreedom)CommonDotNetBEPINVOKE.ShapesSheetEditor_getTextWrapHandleFreedom(swigCPtr, handleIndex);
  }

  /// <summary>
  /// Returns a new Matrix3 with ownership true on each call. selectionIndex is not range-checked in
  /// managed code.
  /// </summary>
  public Matrix3 getHandleTransform(int selectionIndex) {
    return new Matrix3(CommonDotNetBEPINVOKE.ShapesSheetEditor_getHandleTransform(swigCPtr, selectionIndex), true);
  }

  /// <summary>
  /// The rotation getters return native floats, and setSelectedShapesRotationDegrees sends one
  /// float, all without a pending check.
  /// </summary>
  public float getCurrentRotationDegrees(int selIndex) {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_getCurrentRotationDegrees(swigCPtr, selIndex);
  }

  public float getSelectedShapesRotationDegrees() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapesRotationDegrees(swigCPtr);
  }

  public void setSelectedShapesRotationDegrees(float degrees) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setSelectedShapesRotationDegrees(swigCPtr, degrees);
  }

  /// <summary>
  /// The drag-state queries from isRotating through isCurrentResizingSnapped read native gesture
  /// state and return it unchanged.
  /// </summary>
  public bool isRotating() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isRotating(swigCPtr);
  }

  public bool isAdjustingControlPoints() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isAdjustingControlPoints(swigCPtr);
  }

  public int getCurrentControlPointIndex() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_getCurrentControlPointIndex(swigCPtr);
  }

  public bool isAdjustingTextWarpControlPoints() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isAdjustingTextWarpControlPoints(swigCPtr);
  }

  public int getCurrentTextWarpControlPointIndex() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_getCurrentTextWarpControlPointIndex(swigCPtr);
  }

  public bool isResizing() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isResizing(swigCPtr);
  }

  public int getCurrentResizingAnchorSelectionIndex() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_getCurrentResizingAnchorSelectionIndex(swigCPtr);
  }

  /// <summary>
  /// Returns a new PointF with ownership true for the given selection index.
  /// </summary>
  public PointF getCurrentResizingAnchor(int selIndex) {
    return new PointF(CommonDotNetBEPINVOKE.ShapesSheetEditor_getCurrentResizingAnchor(swigCPtr, selIndex), true);
  }

  public bool isCurrentResizingSnapped() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isCurrentResizingSnapped(swigCPtr);
  }

  /// <summary>
  /// The two snapping switches each send a single bool and return void.
  /// </summary>
  public void setProportionalResizeSnappingEnabled(bool enabled) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setProportionalResizeSnappingEnabled(swigCPtr, enabled);
  }

  public void setSquareResizeSnappingEnabled(bool enabled) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setSquareResizeSnappingEnabled(swigCPtr, enabled);
  }

  /// <summary>
  /// offsetFromCenter is sent unchanged; the result is always a non-null SizeAndOffsetPair with
  /// ownership true.
  /// </summary>
  public SizeAndOffsetPair getSelectedShapeSizeAndPosition(bool offsetFromCenter) {
    return new SizeAndOffsetPair(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedShapeSizeAndPosition(swigCPtr, offsetFromCenter), true);
  }

  /// <summary>
  /// Overloads with preserveCropPicturePosition call __SWIG_0, and those without call __SWIG_1. The
  /// same split applies to setSelectedShapesHeight.
  /// </summary>
  public void setSelectedShapesWidth(float widthPoints, bool preserveCropPicturePosition) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setSelectedShapesWidth__SWIG_0(swigCPtr, widthPoints, preserveCropPicturePosition);
  }

  public void setSelectedShapesWidth(float widthPoints) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setSelectedShapesWidth__SWIG_1(swigCPtr, widthPoints);
  }

  public void setSelectedShapesHeight(float heightPoints, bool preserveCropPicturePosition) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setSelectedShapesHeight__SWIG_0(swigCPtr, heightPoints, preserveCropPicturePosition);
  }

  public void setSelectedShapesHeight(float heightPoints) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setSelectedShapesHeight__SWIG_1(swigCPtr, heightPoints);
  }

  /// <summary>
  /// The scale setters send one float factor each with no pending-exception check.
  /// </summary>
  public void scaleSelectedShapesWidth(float scale) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_scaleSelectedShapesWidth(swigCPtr, scale);
  }

  public void scaleSelectedShapesHeight(float scale) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_scaleSelectedShapesHeight(swigCPtr, scale);
  }

  /// <summary>
  /// Horizontal and vertical position setters send the position and the fromCenter flag unchanged.
  /// </summary>
  public void setHorizontalShapesPosition(float position, bool fromCenter) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setHorizontalShapesPosition(swigCPtr, position, fromCenter);
  }

  public void setVerticalShapesPosition(float position, bool fromCenter) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setVerticalShapesPosition(swigCPtr, position, fromCenter);
  }

  public uint getSelectedPictureOpacity() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedPictureOpacity(swigCPtr);
  }

  public void setSelectedPictureOpacity(uint opacityPercentage) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_setSelectedPictureOpacity(swigCPtr, opacityPercentage);
  }

  /// <summary>
  /// Returns a new SizeF with ownership true; no null case exists because the wrapper is always
  /// built.
  /// </summary>
  public SizeF getSelectedPictureOriginalSize() {
    return new SizeF(CommonDotNetBEPINVOKE.ShapesSheetEditor_getSelectedPictureOriginalSize(swigCPtr), true);
  }

  public bool areAllSelectedShapesPictures() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_areAllSelectedShapesPictures(swigCPtr);
  }

  public void resetSelectedPicturesOriginalSize() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_resetSelectedPicturesOriginalSize(swigCPtr);
  }

  public bool canResetSelectedPicturesOriginalSize() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canResetSelectedPicturesOriginalSize(swigCPtr);
  }

  public bool areAllSelectedShapesVisuallyPictures() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_areAllSelectedShapesVisuallyPictures(swigCPtr);
  }

  /// <summary>
  /// The 3D keep-text-flat query, setter and selectedShapeHas3d all pass only swigCPtr, plus the
  /// bool for the setter.
  /// </summary>
  public bool canSet3dKeepTextFlat() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_canSet3dKeepTextFlat(swigCPtr);
  }

  public void set3dKeepTextFlat(bool flat) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_set3dKeepTextFlat(swigCPtr, flat);
  }

  public bool selectedShapeHas3d() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_selectedShapeHas3d(swigCPtr);
  }

  /// <summary>
  /// Returns null for a zero native pointer; otherwise a DrawMLColor wrapper with ownership true.
  /// getLastLineColor follows the same rule.
  /// </summary>
  public DrawMLColor getLastFillColor() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getLastFillColor(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new DrawMLColor(cPtr, true);
  }

  public DrawMLColor getLastLineColor() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getLastLineColor(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new DrawMLColor(cPtr, true);
  }

  /// <summary>
  /// The other editor's handle comes from the static getCPtr, so passing null sends a zero handle.
  /// A pending native exception is rethrown.
  /// </summary>
  public void copyLastFill(ShapesSheetEditor shapesSheetEditor) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_copyLastFill(swigCPtr, ShapesSheetEditor.getCPtr(shapesSheetEditor));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Rectangle selection starts with a sheet index and point, both rethrowing pending exceptions on
  /// failure; dragRectSelection also returns the native bool.
  /// </summary>
  public virtual void beginRectSelection(int sheetIndex, PointF point) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_beginRectSelection(swigCPtr, sheetIndex, PointF.getCPtr(point));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual bool dragRectSelection(PointF point) {
    bool ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_dragRectSelection(swigCPtr, PointF.getCPtr(point));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Virtual and argument-free, with no pending-exception check. isRectSelectionInProgress and the
  /// rectangle getters read the same native state.
  /// </summary>
  public virtual void endRectSelection() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_endRectSelection(swigCPtr);
  }

  public RectF getRectSelectionRect() {
    return new RectF(CommonDotNetBEPINVOKE.ShapesSheetEditor_getRectSelectionRect(swigCPtr), true);
  }

  public bool isRectSelectionInProgress() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isRectSelectionInProgress(swigCPtr);
  }

  /// <summary>
  /// Returns a new PointF with ownership true on each call.
  /// </summary>
  public PointF getRectSelectionCurrentEndPoint() {
    return new PointF(CommonDotNetBEPINVOKE.ShapesSheetEditor_getRectSelectionCurrentEndPoint(swigCPtr), true);
  }

  /// <summary>
  /// Overrides TextSheetEditor and always returns a HyperlinkLocation wrapper with ownership true,
  /// never null.
  /// </summary>
  public override HyperlinkLocation getHyperlinkInSelection() {
    return new HyperlinkLocation(CommonDotNetBEPINVOKE.ShapesSheetEditor_getHyperlinkInSelection(swigCPtr), true);
  }

  public bool selectedShapeSupportsHyperlink() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_selectedShapeSupportsHyperlink(swigCPtr);
  }

  public bool selectedShapeHasHyperlink() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_selectedShapeHasHyperlink(swigCPtr);
  }

  /// <summary>
  /// Both transform getters return a new Matrix3 with ownership true for the given selection index.
  /// </summary>
  public Matrix3 getTransformFromSelectedShapeToSheet(int selIndex) {
    return new Matrix3(CommonDotNetBEPINVOKE.ShapesSheetEditor_getTransformFromSelectedShapeToSheet(swigCPtr, selIndex), true);
  }

  public Matrix3 getTransformFromSelectedShapeRootToSheet(int selIndex) {
    return new Matrix3(CommonDotNetBEPINVOKE.ShapesSheetEditor_getTransformFromSelectedShapeRootToSheet(swigCPtr, selIndex), true);
  }

  public void invalidateModifiedShapesTextLayouts() {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_invalidateModifiedShapesTextLayouts(swigCPtr);
  }

  /// <summary>
  /// Virtual. It sends the shape and position by handle with the float tolerance and rethrows a
  /// pending exception before returning the bool.
  /// </summary>
  public virtual bool isPointInShapeText(Shape shape, PointF position, float hitTolerance) {
    bool ret = CommonDotNetBEPINVOKE.ShapesSheetEditor_isPointInShapeText(swigCPtr, Shape.getCPtr(shape), PointF.getCPtr(position), hitTolerance);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Overloads drop the line-end types in order. Both given → __SWIG_0, head only → __SWIG_1,
  /// neither → __SWIG_2. Each enum is sent as its int value.
  /// </summary>
  public void insertAutoShapeBegin(int sheetIndex, PointF startPoint, ShapeType type, LineEndType lineHeadType, LineEndType lineTailType) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_insertAutoShapeBegin__SWIG_0(swigCPtr, sheetIndex, PointF.getCPtr(startPoint), (int)type, (int)lineHeadType, (int)lineTailType);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void insertAutoShapeBegin(int sheetIndex, PointF startPoint, ShapeType type, LineEndType lineHeadType) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_insertAutoShapeBegin__SWIG_1(swigCPtr, sheetIndex, PointF.getCPtr(startPoint), (int)type, (int)lineHeadType);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void insertAutoShapeBegin(int sheetIndex, PointF startPoint, ShapeType type) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_insertAutoShapeBegin__SWIG_2(swigCPtr, sheetIndex, PointF.getCPtr(startPoint), (int)type);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Text-box insertion start. It takes the same sheet index and start point as
  /// insertAutoShapeBegin but no shape type.
  /// </summary>
  public void insertTextBoxBegin(int sheetIndex, PointF startPoint) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_insertTextBoxBegin(swigCPtr, sheetIndex, PointF.getCPtr(startPoint));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Two overloads: with keepAspectRatio → __SWIG_0, without → __SWIG_1. The WithGuides variants
  /// below add a sheet index and follow the same split.
  /// </summary>
  public void insertShapeResize(PointF resizePoint, bool keepAspectRatio) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_insertShapeResize__SWIG_0(swigCPtr, PointF.getCPtr(resizePoint), keepAspectRatio);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void insertShapeResize(PointF resizePoint) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_insertShapeResize__SWIG_1(swigCPtr, PointF.getCPtr(resizePoint));
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void insertShapeResizeWithGuides(PointF resizePoint, int sheetIndex, bool keepAspectRatio) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_insertShapeResizeWithGuides__SWIG_0(swigCPtr, PointF.getCPtr(resizePoint), sheetIndex, keepAspectRatio);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  public void insertShapeResizeWithGuides(PointF resizePoint, int sheetIndex) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_insertShapeResizeWithGuides__SWIG_1(swigCPtr, PointF.getCPtr(resizePoint), sheetIndex);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Virtual. It always returns a ShapeIdType wrapper with ownership true and makes no
  /// pending-exception check.
  /// </summary>
  public virtual ShapeIdType insertShapeEnd(int sheetIndex) {
    return new ShapeIdType(CommonDotNetBEPINVOKE.ShapesSheetEditor_insertShapeEnd(swigCPtr, sheetIndex), true);
  }

  /// <summary>
  /// Returns null for a zero native pointer; otherwise a Shape wrapper with ownership true.
  /// </summary>
  public Shape getInsertedShape() {
    IntPtr cPtr = CommonDotNetBEPINVOKE.ShapesSheetEditor_getInsertedShape(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new Shape(cPtr, true);
  }

  public bool isInsertingShape() {
    return CommonDotNetBEPINVOKE.ShapesSheetEditor_isInsertingShape(swigCPtr);
  }

  /// <summary>
  /// Sends the sheet index and returns void with no pending-exception check.
  /// </summary>
  public void insertShapeCancel(int sheetIndex) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_insertShapeCancel(swigCPtr, sheetIndex);
  }
  /// <summary>
  /// The lowercase string is System.String, marshalled by the interop layer and sent to entry point
  /// __SWIG_1. The other overload takes the aliased quarefen.wordbe.String wrapper.
  /// </summary>
  public void saveOriginalPicture(string fileName) {
    CommonDotNetBEPINVOKE.ShapesSheetEditor_saveOriginalPicture__SWIG_1(swigCPtr, fileName);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }
}

}
