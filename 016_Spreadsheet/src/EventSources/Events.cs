/*
 * Declares the delegate types that the spreadsheet's events are declared with, plus the
 * ReferenceNotificationType enum. Nothing here holds state or runs logic: it only fixes the
 * signatures that event declarations and their handlers must match. Most delegates take a sender
 * plus an arguments object, whose payload is either an argument class from the view-model
 * namespaces, a WPF mouse argument or PropertyChangedEventArgs. A few take only the sender. Every
 * delegate is a distinct type, so two with identical parameter lists cannot take each other's
 * delegate instances, though one handler method can still be subscribed to both.
 */
using System;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.SideBars;
using System.ComponentModel;

namespace Spreadsheet.EventSources
{

    /// <summary>
    /// The many (object, EventArgs) delegates here pass no data through their parameter type. A
    /// handler that needs details must get them some other way, such as from the sender. Giving one
    /// of them a payload type would break every handler written with a plain EventArgs parameter.
    /// </summary>
    internal delegate void ActiveCellCommentChangedHandler(object sender, EventArgs e);
    internal delegate void ActiveSheetColorChangedHandler(object sender, EventArgs e);
    internal delegate void ActiveSheetProtectionChangedHandler(object sender, EventArgs e);
    internal delegate void ActiveSheetRtlChangedHandler(object sender, EventArgs e);
    internal delegate void AsyncTaskFinishedEventHandler(object sender, AsyncTaskFinishedEventArgs args);
    internal delegate void AutoFillStartedEventHandler(object sender, EventArgs e);
    internal delegate void AutoFilterChangedEventHandler(object sender, EventArgs e);
    internal delegate void BadFormulaHandler(object sender, EventArgs e);
    /// <summary>
    /// The four BrowseForArg delegates share one signature yet remain separate types. A stored
    /// instance of one cannot be assigned to a variable of another without wrapping, but a single
    /// method can be attached to all four events.
    /// </summary>
    internal delegate void BrowseForArgFinishedEventHandler(object sender, EventArgs e);
    internal delegate void BrowseForArgFinishingEventHandler(object sender, EventArgs e);
    internal delegate void BrowseForArgStartedEventHandler(object sender, EventArgs e);
    internal delegate void BrowseForArgStartingEventHandler(object sender, EventArgs e);
    /// <summary>
    /// CanCloseApplication takes BooleanEventArgs, the same argument class used by
    /// FinishedCellEditing, PreFinishCellEditing, MainViewForbidTakingFocus, OverlayStateChanged,
    /// SelectionDidChange and SelectionUpdated, so handlers for these share one parameter type.
    /// </summary>
    internal delegate void CanCloseApplicationEventHandler(object sender, BooleanEventArgs args);
    /// <summary>
    /// CancelModeRequestedHandler and EnterModeRequestedHandler both take ModeEventArgs, so one
    /// method matches either signature.
    /// </summary>
    internal delegate void CancelModeRequestedHandler(object sender, ModeEventArgs args);
    internal delegate void CellCheckBoxPressedHandler(object sender, EventArgs e);
    /// <summary>
    /// The cells drag-and-drop delegates carry different payloads: the end carries
    /// CellsDragAndDropEventArgs, a position change carries RectEventArgs, and the start carries
    /// plain EventArgs.
    /// </summary>
    internal delegate void CellsDragAndDropEndedEventHandler(object sender, CellsDragAndDropEventArgs args);
    internal delegate void CellsDragAndDropPositionChangedEventHandler(object sender, RectEventArgs args);
    internal delegate void CellsDragAndDropStartedEventHandler(object sender, EventArgs e);
    internal delegate void CellsNeedRedrawEventHandler(object sender, EventArgs args);
    internal delegate void ChartDataRangeChangedHandler(object sender, EventArgs e);
    internal delegate void ChartPreviewCanceledHandler(object sender, EventArgs e);
    internal delegate void ChartPreviewRequestedHandler(object sender, ChartPreviewEventArgs args);
    internal delegate void ChartRefsChangedHandler(object sender, EventArgs e);
    /// <summary>
    /// Like FiltersChangedHandler, it carries no args.
    /// </summary>
    internal delegate void ClipboardChangedHandler(object sender);
    internal delegate void CloseFunctionsHandler(object sender, EventArgs e);
    /// <summary>
    /// CommandDidExecute shares IntEventArgs with the object position, removal, rotation and
    /// selection delegates, SelectedObjectNeedsRedraw, SheetRenamed and StructuredTableChanged. One
    /// method can match all of them, and nothing in the signatures tells apart what the integer
    /// denotes.
    /// </summary>
    internal delegate void CommandDidExecuteEventHandler(object sender, IntEventArgs args);
    internal delegate void CommentChangedHandler(object sender, CommentChangedEventArgs args);
    internal delegate void ConditionalFormatsChangedHandler(object sender, EventArgs e);
    internal delegate void ContextControlsRequestedEventHandler(object sender, ContextControlsEventArgs args);
    /// <summary>
    /// This delegate has only a sender parameter, as do FiltersChangedHandler and
    /// TopLeftPositionChangedHandler. A method with the usual (object, EventArgs) shape does not
    /// match these, so their handlers must declare the single parameter.
    /// </summary>
    internal delegate void CopyCutRangeChangedHandler(object sender);
    internal delegate void DefinedNamesChangedEventHandler(object sender, EventArgs e);
    internal delegate void DocumentClosedEventHandler(object sender, EventArgs e);
    internal delegate void DocumentLoadedEventHandler(object sender, EventArgs e);
    internal delegate void DocumentModifiedEventHandler(object sender, DocumentModifiedEventArgs args);
    /// <summary>
    /// EndScrollDrag takes WPF MouseButtonEventArgs, while MoveScrollDrag takes MouseEventArgs.
    /// MouseButtonEventArgs derives from MouseEventArgs, so through parameter contravariance a
    /// method declared with MouseEventArgs can be subscribed to both.
    /// </summary>
    internal delegate void EndScrollDragEventHandler(object sender, System.Windows.Input.MouseButtonEventArgs e);
    internal delegate void EnterModeRequestedHandler(object sender, ModeEventArgs args);
    internal delegate void ExcelErrorHandler(object sender, ExcelErrorEventArgs args);
    internal delegate void ExternalFilesChangedHandler(object sender, EventArgs e);
    internal delegate void FilterAppliedEventHandler(object sender, FilterAppliedEventArgs e);
    internal delegate void FiltersChangedHandler(object sender);
    internal delegate void FiltersUIRequestedEventHandler(object sender, FiltersUIRequestedEventArgs args);
    internal delegate void FinishedCellEditingEventHandler(object sender, BooleanEventArgs args);
    internal delegate void FormulaErrorEventHandler(object sender, EventArgs args);
    internal delegate void FormulaBoxEditingStarted(object sender, EventArgs e);
    /// <summary>
    /// Most FormulaBox delegates have their own argument class. The exceptions are
    /// FormulaBoxEditingStarted, which carries plain EventArgs, and FormulaBoxUndoRedo, which
    /// shares UndoRedoEventArgs with UndoRedoEventHandler.
    /// </summary>
    internal delegate void FormulaBoxEditorUpdate(object sender, FormulaBoxEditorUpdateEventArgs args);
    internal delegate void FormulaBoxFontUpdate(object sender, FormulaBoxFontUpdateEventArgs args);
    internal delegate void FormulaBoxRequestFontFormatDialog(object sender, FormulaBoxRequestFontFormatDialogEventArgs args);
    internal delegate void FormulaBoxRequestPaste(object sender, FormulaBoxRequestPasteEventArgs args);
    internal delegate void FormulaBoxSelectedFontChanged(object sender, FormulaBoxSelectedFontChangedEventArgs args);
    internal delegate void FormulaBoxSelectionChanged(object sender, FormulaBoxSelectionChangedEventArgs args);
    internal delegate void FormulaBoxUndoRedo(object sender, UndoRedoEventArgs args);
    internal delegate void FormulaBoxUndoRedoState(object sender, UndoRedoStateEventArgs args);
    /// <summary>
    /// This delegate is public, as are RequestCellEditing, ReturnFocus, SelectionBeginsToChange,
    /// SelectionChanged, SheetDeleted, SheetInserted and SheetsChanged. A public delegate needs
    /// each parameter type to be public too, so making an argument class such as
    /// SheetDeletedEventArgs internal would not compile.
    /// </summary>
    public delegate void FormulaTextChangedEventHandler(object sender, EventArgs e);
    internal delegate void FormulaUpdatedEventHandler(object sender, EventArgs args);
    internal delegate void HideCommentPopupsRequestedHandler(object sender, EventArgs e);
    internal delegate void LastFormulaBoxShouldTakeFocusHandler(object sender, EventArgs e);
    internal delegate void LongOperationEndedHandler(object sender, EventArgs e);
    internal delegate void MainViewForbidTakingFocusEventHandler(object sender, BooleanEventArgs args);
    internal delegate void MainViewNeedsRedrawHandler(object sender, EventArgs e);
    internal delegate void MainViewShouldTakeFocusEventHandler(object sender, EventArgs e);
    internal delegate void MainViewWillTakeFocusEventHandler(object sender, EventArgs e);
    internal delegate void MakeSelectionVisibleHandler(object sender, EventArgs e);
    internal delegate void MoveScrollDragEventHandler(object sender, System.Windows.Input.MouseEventArgs e);
    internal delegate void ObjectPositionChangeEventHandler(object sender, IntEventArgs args);
    internal delegate void ObjectRemovedEventHandler(object sender, IntEventArgs args);
    internal delegate void ObjectRotationChangeEventHandler(object sender, IntEventArgs args);
    internal delegate void ObjectSelectedEventHandler(object sender, IntEventArgs args);
    internal delegate void OutlineGroupButtonPressed(object sender, OutlineSelectionEventArgs e);
    internal delegate void OutlineHeaderSelected(object sender, OutlineSelectionEventArgs e);
    internal delegate void OverlayStateChangedEventHandler(object sender, BooleanEventArgs e);
    internal delegate void PivotExpandButtonPressed(object sender, EventArgs e);
    internal delegate void PreFinishCellEditingEventHandler(object sender, BooleanEventArgs args);
    internal delegate void PrinterChangedHandler(object sender, EventArgs e);
    internal delegate void PrintOptionsChangedHandler(object sender, EventArgs e);
    /// <summary>
    /// The show, fill, increment and hide progress delegates all take ProgressEventArgs, so one
    /// handler method can serve all four and differ only by the event it is attached to.
    /// </summary>
    internal delegate void ProgressFillEventHandler(object sender, ProgressEventArgs args);
    internal delegate void ProgressHideEventHandler(object sender, ProgressEventArgs args);
    internal delegate void ProgressIncrementEventHandler(object sender, ProgressEventArgs args);
    internal delegate void ProgressShowEventHandler(object sender, ProgressEventArgs args);
    internal delegate void ReeditCommentRequestedHandler(object sender, EventArgs e);
    internal delegate void ReferenceBorderClickedHandler(object sender, ReferernceBorderClickedEventArgs args);
    /// <summary>
    /// ReferenceChangedEventHandler and ReferenceReplacedEventHandler both take
    /// ReferenceReplacedArgs, while ReferenceShown and ReferenceHidden carry plain EventArgs.
    /// </summary>
    internal delegate void ReferenceChangedEventHandler(object sender, ReferenceReplacedArgs args);
    internal delegate void ReferenceHiddenEventHandler(object sender, EventArgs args);
    /// <summary>
    /// Names the same three cases as the changed, shown and hidden reference delegates. Changed is
    /// zero, so it is the value of an unset field of this type.
    /// </summary>
    internal enum ReferenceNotificationType { Changed, Shown, Hidden };
    internal delegate void ReferencePickedEventHandler(object sender, ReferencePickedArgs args);
    internal delegate void ReferenceReplacedEventHandler(object sender, ReferenceReplacedArgs args);
    internal delegate void ReferenceShownEventHandler(object sender, EventArgs args);
    internal delegate void ReferencesStateChangedHandler(object sender, ReferencesStateChangedArgs e);
    public delegate void RequestCellEditingEventHandler(object sender, RequestCellEditingEventArgs e);
    internal delegate void RequestDragAndDropSheetsHandler(object sender, RequestDragAndDropSheetsArgs args);
    /// <summary>
    /// The AutoSum and general insert-function requests share RequestInsertFunctionEventArgs, so
    /// one payload shape serves both.
    /// </summary>
    internal delegate void RequestInsertAutoSumFunctionEventHandler(object sender, RequestInsertFunctionEventArgs args);
    internal delegate void RequestInsertFunctionEventHandler(object sender, RequestInsertFunctionEventArgs args);
    internal delegate void RequestMovePageBreakHandler(object sender, RequestMovePageBreakArg args);
    internal delegate void RequestResizePrintAreaHandler(object sender, RequestResizePrintAreaArg args);
    internal delegate void RequestResizeRowColumnHandler(object sender, RequestRowColumnResizeArg args);
    internal delegate void RequestSheetNameEditingHandler(object sender, EventArgs args);
    /// <summary>
    /// Public, as the event GlobalControlEvents.ReturnFocus that it types.
    /// </summary>
    public delegate void ReturnFocus(object sender, EventArgs e);
    internal delegate void ScrollOffsetChangedEventHandler(object sender, PointEventArgs args);
	internal delegate void SelectedChartTypeChangedHandler(object sender, EventArgs e);
    internal delegate void SelectedObjectNeedsRedrawEventHandler(object sender, IntEventArgs e);
    public delegate void SelectionBeginsToChangeEventHandler(object sender, SelectionWillChangeEventArgs e);
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    /// <summary>
    /// SelectionDidChange and SelectionUpdated take BooleanEventArgs. The public SelectionChanged
    /// and SelectionBeginsToChange delegates carry their own argument classes.
    /// SelectionWillChangeEventHandler carries plain EventArgs, even though SelectionBeginsToChange
    /// uses a class named SelectionWillChangeEventArgs.
    /// </summary>
    internal delegate void SelectionDidChangeEventHandler(object sender, BooleanEventArgs args);
    internal delegate void SelectionExpanded(object sender, SelectionExpandedEventArgs args);
    internal delegate void SelectionUpdatedEventHandler(object sender, BooleanEventArgs args);
    internal delegate void SelectionWillChangeEventHandler(object sender, EventArgs args);
    internal delegate void ShapeEditorCancelEditingEventHandler(object sender, EventArgs e);
    internal delegate void ShapeFillChangedHandler(object sender, EventArgs e);
    internal delegate void ShapeFontChangedHandler(object sender, EventArgs e);
    /// <summary>
    /// The shape sidebar, shared settings and sidebar open/closed delegates take
    /// PropertyChangedEventArgs, so a handler can read PropertyName to see what changed. By the
    /// INotifyPropertyChanged convention, a null or empty name means all properties.
    /// </summary>
    internal delegate void ShapeSidebarChangedHandler(object sender, PropertyChangedEventArgs e);
    internal delegate void SharedSettingsChangedHandler(object sender, PropertyChangedEventArgs e);
	/// <summary>
	/// SheetDeleted and SheetInserted carry their own argument classes, SheetsChanged carries plain
	/// EventArgs, and SheetRenamed uses IntEventArgs.
	/// </summary>
	public delegate void SheetDeletedEventHandler(object sender, SheetDeletedEventArgs args);
    public delegate void SheetInsertedEventHandler(object sender, SheetInsertedEventArgs args);
    internal delegate void SheetRenamedHandler(object sender, IntEventArgs e);
    public delegate void SheetsChangedEventHandler(object sender, EventArgs e);
    internal delegate void SideBarClosedHandler(object sender, PropertyChangedEventArgs e);
    internal delegate void SideBarOpenHandler(object sender, PropertyChangedEventArgs e);
    internal delegate void StartSaveFileEventHandler(object sender, EventArgs e);
    internal delegate void StructuredTableChangedEventHandler(object sender, IntEventArgs args);
    internal delegate void TopFormulaBoxShouldTakeFocusHandler(object sender, EventArgs e);
    internal delegate void TopLeftPositionChangedHandler(object sender);
    internal delegate void UndoRedoEventHandler(object sender, UndoRedoEventArgs args);
    internal delegate void UpdateButtonsEventHandler(object sender, EventArgs e);
    internal delegate void ValidationsUpdatedHandler(object sender, EventArgs e);
    internal delegate void WindowIsClosingEventHandler(object sender, EventArgs e);
    internal delegate void ZoomChangedEventHandler(object sender, EventArgs e);
}
