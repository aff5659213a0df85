/*
 * A static hub through which controls and commands publish notifications, so listeners subscribe
 * once to a static event instead of to whichever control instance is current. Each event is paired
 * with an internal or public On method that forwards the given sender and args to subscribers
 * synchronously, on the caller's thread, and does nothing when no one is subscribed.
 * OnSelectionChanged differs by deferring delivery through the WPF dispatcher, and
 * OnRequestCellEditing raises only after passing an edit gate and two protection checks.
 * ProtectionForbidsPivotGesture is a query that raises nothing. Because the events are static,
 * they keep subscribers reachable until those subscribers unsubscribe.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.EventSources
{
    /// Events from specific UI controls that are exposed to external objects;
    /// Because the actual instance of these controls may change (see for example the ExcelViewer instancess that are
    /// instantiated in ExcelViewerBridge), the corresponding event handlers must be used to guarantee that we are receiving
    /// the event notifications from the correct instance
    public static class GlobalControlEvents
    {
        /// <summary>
        /// DocumentModified and AsyncTaskFinished are plain delegate fields, not events, so code in
        /// the assembly can invoke them directly or replace every subscriber with a single =
        /// assignment; their raisers are OnDocumentModified and OnAsyncTaskFinished further down.
        /// </summary>
        internal static DocumentModifiedEventHandler DocumentModified;
        internal static AsyncTaskFinishedEventHandler AsyncTaskFinished;

        /// <summary>
        /// All four progress events carry ProgressEventArgs, and nothing here enforces an order
        /// among show, increment, fill and hide, so raisers and handlers must agree on it.
        /// </summary>
        internal static event ProgressShowEventHandler ProgressShow;
        /// <summary>
        /// Handlers run in subscription order before this returns. If one throws, the exception
        /// reaches the caller and later handlers are skipped, and this holds for every synchronous
        /// raiser in this class.
        /// </summary>
        internal static void OnProgressShow(object sender, ProgressEventArgs args)
        {
            if(ProgressShow != null)
                ProgressShow(sender, args);
        }
        /// <summary>
        /// Hide uses the same ProgressEventArgs type as show; handlers receive whatever
        /// progressIncrement the raiser left in it.
        /// </summary>
        internal static event ProgressHideEventHandler ProgressHide;
        internal static void OnProgressHide(object sender, ProgressEventArgs args)
        {
            if (ProgressHide != null)
                ProgressHide(sender, args);
        }

        internal static event ProgressIncrementEventHandler ProgressIncrement;
        /// <summary>
        /// progressIncrement in the args is the value handlers read, and the same args instance
        /// goes to each subscriber in turn.
        /// </summary>
        internal static void OnProgressIncrement(object sender, ProgressEventArgs args)
        {
            if (ProgressIncrement != null)
                ProgressIncrement(sender, args);
        }
        internal static event ProgressFillEventHandler ProgressFill;
        internal static void OnProgressFill(object sender, ProgressEventArgs args)
        {
            // ProgressFill is a separate event from ProgressIncrement, so subscribing to one does
            // not deliver the other's notifications.
            if (ProgressFill != null)
                ProgressFill(sender, args);
        }

        /// The selection really changed (address or range changed while the keyboard was not pressed).
        internal static event SelectionChangedEventHandler SelectionDidChange;
        /// <summary>
        /// Raised synchronously with the caller's args, unlike OnSelectionChanged, so handlers see
        /// the selection as it is at the moment of the call.
        /// </summary>
        internal static void OnSelectionDidChanged(object sender, SelectionChangedEventArgs args)
        {
            SelectionDidChange?.Invoke(sender, args);
        }

        internal static event SelectionChangedEventHandler SelectionChanged;
        /// <summary>
        /// Returns at once and queues delivery at DataBind priority. Subscribers are looked up when
        /// the queued action runs, so a handler added or removed in between is respected, while
        /// sender and args are captured as given. Application.Current must be set.
        /// </summary>
        internal static void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // Using the Dispatcher here because the selection will no longer be valid
            // at the moment this code is executed (for example, when using the shortcut for selecting entire rows or columns)
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new System.Action(() => {
                                                                                                                                if (SelectionChanged != null)
                                                                                                                                    SelectionChanged(sender, args);
                                                                                                                           })
            );

        }

        /// SelectionBeginsToChanged() is fired the Active Cell is about to change,
        /// or before the Selection Ranges are about to change, but not both,
        /// therefore it may not be the right place to check if the Ranges have really changed.
        /// Check OnSelectionDidChanged() for more info.
        internal static event SelectionBeginsToChangeEventHandler SelectionBeginsToChange;
        /// <summary>
        /// Carries SelectionWillChangeEventArgs, a different args type from the two
        /// selection-changed events, and is delivered synchronously.
        /// </summary>
        internal static void OnSelectionBeginsToChange(object sender, SelectionWillChangeEventArgs args)
        {
            if (SelectionBeginsToChange != null)
                SelectionBeginsToChange(sender, args);
        }


        internal static event FormulaTextChangedEventHandler FormulaTextChanged;
        /// <summary>
        /// No formula text travels in the args, so handlers read it from their own source.
        /// </summary>
        internal static void OnFormulaTextChanged(object sender, EventArgs args)
        {
            if(FormulaTextChanged != null)
                FormulaTextChanged(sender, args);
        }

        internal static event RequestInsertFunctionEventHandler RequestInsertFunction;
        
        /// <summary>
        /// RequestInsertFunction and RequestInsertAutoSumFunction share
        /// RequestInsertFunctionEventArgs but are separate events, so a subscriber to one never
        /// sees requests raised through the other.
        /// </summary>
        internal static void OnRequestInsertFunction(object sender, RequestInsertFunctionEventArgs args)
        {
            if(RequestInsertFunction != null)
                RequestInsertFunction(sender, args);
        }

        internal static event RequestInsertAutoSumFunctionEventHandler RequestInsertAutoSumFunction;

        internal static void OnRequestInsertAutoSumFunction(object sender, RequestInsertFunctionEventArgs args)
        {
            if (RequestInsertAutoSumFunction != null)
                RequestInsertAutoSumFunction(sender, args);
        }


        internal static event RequestCellEditingEventHandler RequestCellEditing;

        /// <summary>
        /// Runs three checks in order and stops at the first that fails: the text edit gate, then
        /// sheet protection, then pivot tables. A gate refusal returns silently, while each
        /// protection refusal first passes a localized message and the application name to
        /// MiraLor.GaldeTix.Show. Subscribers are invoked only when all three pass, so handlers
        /// need not repeat these checks; the checks still run when nobody is subscribed.
        /// </summary>
        internal static void OnRequestCellEditing(object sender, RequestCellEditingEventArgs args)
        {
            if (!MiraLor.Commands.BeginEditGate.TryPassTextEditGate())
                return;

            // Checked before the pivot rule, so a protected sheet reports the protection message
            // even when the cell also falls under the pivot check.
            if (ExcelLibInterop.ExcelLib.ProtectionForbidsSetActiveCellText()) {
                MiraLor.GaldeTix.Show(OfficeSuite.Localization.Resources.OfficeStrings.ProtectionPreventsCellChange, QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName);
                return;
            }
            if (ExcelLibInterop.ExcelLib.PivotTableForbidsSetActiveCellText())
            {
                MiraLor.GaldeTix.Show(OfficeSuite.Localization.Resources.OfficeStrings.Err_CantChangePivotTable,
                    QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName);
                return;
            }

            // Reached only after every check has passed; with no subscriber the request is dropped
            // without notice.
            if (RequestCellEditing != null)
                RequestCellEditing(sender, args);
        }

        /// Sheet protection forbids pivot editing gestures when pivot tables are not allowed.
        /// Returns true when the gesture must be abandoned.
        internal static bool ProtectionForbidsPivotGesture()
        {
            // Returns false, letting the gesture go on, when the active sheet is unprotected or
            // its options allow pivot tables. If SheetProtectionOptions() yields null, ?. gives
            // null and null == true is false, so a protected sheet with no options counts as
            // forbidding: the message is shown and true is returned. Example: a protected sheet
            // whose PivotTables is false also gives true.
            if (!ExcelLibInterop.ExcelLib.IsActiveSheetProtected()
                || ExcelLibInterop.ExcelLib.SheetProtectionOptions()?.PivotTables == true)
                return false;

            // Reuses the cell protection message rather than a pivot-specific one.
            MiraLor.GaldeTix.Show(OfficeSuite.Localization.Resources.OfficeStrings.ProtectionPreventsCellChange, QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName);
            return true;
        }

        /// Raised at the end of loading a document (after the content of all sheets has been loaded)
        internal static event DocumentLoadedEventHandler DocumentLoaded;
        /// <summary>
        /// Carries plain EventArgs. DocumentLoaded and ActiveSheetChanged share
        /// DocumentLoadedEventHandler, so one handler method can be attached to both.
        /// </summary>
        internal static void OnDocumentLoaded(object sender, EventArgs args)
        {
            if(DocumentLoaded != null)
                DocumentLoaded(sender, args);
        }

        /// Raised when the active sheet is changed
        internal static event DocumentLoadedEventHandler ActiveSheetChanged;
        /// <summary>
        /// Raised through its own event, so handlers attached only to DocumentLoaded do not run on
        /// a sheet switch despite the shared delegate type.
        /// </summary>
        internal static void OnActiveSheetChanged(object sender, EventArgs args)
        {
            if (ActiveSheetChanged != null)
                ActiveSheetChanged(sender, args);
        }

        /// Raised whenever a command finished execution and the documed is modified.
        internal static void OnDocumentModified(object sender, DocumentModifiedEventArgs args)
        {
            // Invokes the DocumentModified delegate field with the given
            // DocumentModifiedEventArgs; every delegate currently combined into it runs in order.
            if(DocumentModified != null)
                DocumentModified(sender, args);
        }

        /// Raised when an async (potentially long running) task completes
        public static void OnAsyncTaskFinished(object sender, AsyncTaskFinishedEventArgs args)
        {
            // Public, although the AsyncTaskFinished field it invokes is internal, so callers
            // outside the assembly can raise the notification but cannot subscribe to it.
            if (AsyncTaskFinished != null)
                AsyncTaskFinished(sender, args);
        }

        /// The handler .is expected to determine which sheet it was added to.
        /// It is possible that sheets are added somewhere else than the GUI (for example a macro).
        /// This means that one cannot make the assumption that the sheet it was added to, was the active one.
        /// Indeed, after an add sheet, a new active sheet is determined, so that would be most likely a wrong assumption.
        internal static event SheetInsertedEventHandler SheetInserted;
        /// <summary>
        /// Public raiser over an internal event; SheetInsertedEventArgs is the handlers' source for
        /// the sheet concerned.
        /// </summary>
        public static void OnSheetInserted(object sender, SheetInsertedEventArgs args)
        {
            if (SheetInserted != null)
                SheetInserted(sender, args);
        }

        internal static event SheetsChangedEventHandler SheetsChanged;
        /// <summary>
        /// Plain EventArgs only, so handlers learn nothing from the args about which sheets
        /// changed.
        /// </summary>
        public static void OnSheetsChanged(object sender, EventArgs args)
        {
            if (SheetsChanged != null)
                SheetsChanged(sender, args);
        }

        internal static event SheetDeletedEventHandler SheetDeleted;
        /// <summary>
        /// SheetDeleted carries SheetDeletedEventArgs, separate from the SheetInsertedEventArgs
        /// used on insertion.
        /// </summary>
        public static void OnSheetDeleted(object sender, SheetDeletedEventArgs args)
        {
            if (SheetDeleted != null)
                SheetDeleted(sender, args);
        }

        internal static event FinishedCellEditingEventHandler FinishedCellEditing;
        /// <summary>
        /// FinishedCellEditing and PreFinishedCellEditing both carry BooleanEventArgs; the same
        /// args instance is seen by every handler and stays with the caller after return.
        /// </summary>
        public static void OnFinishedCellEditing(object sender, BooleanEventArgs args)
        {
            if(FinishedCellEditing != null)
                FinishedCellEditing(sender, args);
        }

        internal static event PreFinishCellEditingEventHandler PreFinishedCellEditing;
        /// <summary>
        /// Raised through a separate event from FinishedCellEditing. This class does not order the
        /// two, so callers that raise both decide which comes first.
        /// </summary>
        public static void OnPreFinishedCellEditing(object sender, BooleanEventArgs args)
        {
            if(PreFinishedCellEditing != null)
              PreFinishedCellEditing(sender, args);
        }

        internal static event RequestResizeRowColumnHandler RequestResizeRowColumn;
        /// <summary>
        /// The resize, page-break and print-area requests each pass their own args type through
        /// untouched; this class only relays them.
        /// </summary>
        public static void OnRequestResizeRowColumn(object sender, RequestRowColumnResizeArg args)
        {
            if (RequestResizeRowColumn != null)
                RequestResizeRowColumn(sender, args);
        }

        internal static event RequestMovePageBreakHandler RequestMovePageBreak;
        public static void OnRequestMovePageBreaks(object sender, RequestMovePageBreakArg args)
        {
            if (RequestMovePageBreak != null)
                RequestMovePageBreak(sender, args);
        }

        internal static event RequestResizePrintAreaHandler RequestResizePrintArea;
        public static void OnRequestResizePrintArea(object sender, RequestResizePrintAreaArg args)
        {
            if (RequestResizePrintArea != null)
                RequestResizePrintArea(sender, args);
        }

        internal static event RequestDragAndDropSheetsHandler RequestDragAndDropSheets;
        /// <summary>
        /// Forwards RequestDragAndDropSheetsArgs, whose position and dragDropEffects are -1 and
        /// Move unless the raiser set them.
        /// </summary>
        internal static void OnRequestDragAndDropSheets(object sender, RequestDragAndDropSheetsArgs args)
        {
            if(RequestDragAndDropSheets != null)
                RequestDragAndDropSheets(sender, args);
        }

        internal static event ObjectSelectedEventHandler ObjectSelected;
        /// <summary>
        /// Takes a raw id and builds a new IntEventArgs for it only when someone is subscribed, so
        /// nothing is allocated when there are no subscribers. The four object raisers here and
        /// OnCommandDidExecute share this shape.
        /// </summary>
        public static void OnObjectSelected(object sender, int objectId)
        {
            if (ObjectSelected != null)
                ObjectSelected(sender, new IntEventArgs(objectId));
        }

        internal static event ObjectPositionChangeEventHandler ObjectPositionChanged;
        /// <summary>
        /// Position and rotation changes for the same object id arrive through separate events,
        /// each with its own new IntEventArgs.
        /// </summary>
        public static void OnObjectPositionChanged(object sender, int objectId)
        {
            if (ObjectPositionChanged != null)
                ObjectPositionChanged(sender, new IntEventArgs(objectId));
        }
        
        internal static event ObjectRotationChangeEventHandler ObjectRotatitionChanged;
        /// <summary>
        /// Raises ObjectRotatitionChanged, spelled as declared, and subscribers must use that name.
        /// </summary>
        public static void OnObjectRotatitionChanged(object sender, int objectId)
        {
            if (ObjectRotatitionChanged != null)
                ObjectRotatitionChanged(sender, new IntEventArgs(objectId));
        }

        internal static event ObjectRemovedEventHandler ObjectRemoved;
        /// <summary>
        /// The removed object's id is the only payload handlers receive.
        /// </summary>
        public static void OnObjectRemoved(object sender, int objectId)
        {
            if (ObjectRemoved != null)
                ObjectRemoved(sender, new IntEventArgs(objectId));
        }

        /// <summary>
        /// Declared apart from its raiser OnUpdateButtons, which follows OnCommandDidExecute.
        /// </summary>
        internal static event UpdateButtonsEventHandler UpdateButtons;

        internal static event CommandDidExecuteEventHandler CommandDidExecute;
        /// <summary>
        /// The int parameter is named objectId but is wrapped the same way as in the object
        /// raisers, in a new IntEventArgs.
        /// </summary>
        internal static void OnCommandDidExecute(object sender, int objectId)
        {
            if (CommandDidExecute != null)
                CommandDidExecute(sender, new IntEventArgs(objectId));
        }

        internal static void OnUpdateButtons(object sender, EventArgs args)
        {
            if (UpdateButtons != null)
                UpdateButtons(sender, args);
        }

        internal static event AutoFillStartedEventHandler AutoFillStarted;
        /// <summary>
        /// AutoFillStarted is the only auto-fill notification in this class and carries no payload.
        /// </summary>
        internal static void OnAutoFillStarted(object sender, EventArgs args)
        {
            if (AutoFillStarted != null)
                AutoFillStarted(sender, args);
        }

        internal static event SelectedObjectNeedsRedrawEventHandler SelectedObjectNeedsRedraw;
        /// <summary>
        /// Unlike the object raisers above, takes a ready IntEventArgs from the caller instead of
        /// building one.
        /// </summary>
        internal static void OnSelectedObjectNeedsRedraw(object sender, IntEventArgs args)
        {
            if (SelectedObjectNeedsRedraw != null)
                SelectedObjectNeedsRedraw(sender, args);
        }

        internal static event MainViewNeedsRedrawHandler MainViewNeedsRedraw;
        /// <summary>
        /// MainViewNeedsRedraw differs from SelectedObjectNeedsRedraw by carrying plain EventArgs
        /// instead of an object id.
        /// </summary>
        internal static void OnMainViewNeedsRedraw(object sender, EventArgs args)
        {
            if (MainViewNeedsRedraw != null)
                MainViewNeedsRedraw(sender, args);
        }

        #region Reference events

        internal static event ReferencesStateChangedHandler ReferencesStateChanged;
        /// <summary>
        /// Forwards ReferencesStateChangedArgs, whose event_type tells handlers which
        /// ReferenceNotificationType occurred.
        /// </summary>
        internal static void OnReferencesStateChanged(object sender, ReferencesStateChangedArgs args)
        {
            if(ReferencesStateChanged != null)
                ReferencesStateChanged(sender, args);
        }

        internal static event ReferencePickedEventHandler ReferencePicked;
        /// <summary>
        /// Forwards ReferencePickedArgs with the selection, its position and length, the sheet name
        /// and the Add flag as the raiser set them.
        /// </summary>
        internal static void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            if (ReferencePicked != null)
                ReferencePicked(sender, args);
        }

        internal static event ReferenceReplacedEventHandler ReferenceReplaced;
        /// <summary>
        /// ReferenceReplaced and ReferenceChanged both carry ReferenceReplacedArgs but are distinct
        /// events, so a handler attached to one is not called for the other.
        /// </summary>
        internal static void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            if(ReferenceReplaced != null)
                ReferenceReplaced(sender, args);
        }

        internal static event ReferenceChangedEventHandler ReferenceChanged;
        internal static void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            if (ReferenceChanged != null)
                ReferenceChanged(sender, args);
        }

        internal static event BrowseForArgFinishedEventHandler BrowseForArgFinished;
        /// <summary>
        /// The four browse-for-argument events carry plain EventArgs and are independent; the order
        /// of Starting, Started, Finishing and Finished is up to the raisers and is not enforced
        /// here.
        /// </summary>
        internal static void OnBrowseForArgFinished(object sender, EventArgs args)
        {
            if (BrowseForArgFinished != null)
                BrowseForArgFinished(sender, args);
        }

        internal static event BrowseForArgFinishingEventHandler BrowseForArgFinishing;
        internal static void OnBrowseForArgFinishing(object sender, EventArgs args)
        {
            if (BrowseForArgFinishing != null)
                BrowseForArgFinishing(sender, args);
        }

        internal static event BrowseForArgStartedEventHandler BrowseForArgStarted;
        internal static void OnBrowseForArgStarted(object sender, EventArgs args)
        {
            if (BrowseForArgStarted != null)
                BrowseForArgStarted(sender, args);
        }

        internal static event BrowseForArgStartingEventHandler BrowseForArgStarting;
        internal static void OnBrowseForArgStarting(object sender, EventArgs args)
        {
            if (BrowseForArgStarting != null)
                BrowseForArgStarting(sender, args);
        }

        #endregion

        #region MainView
        

        internal static event ZoomChangedEventHandler ZoomChanged;
        /// <summary>
        /// Zoom changes carry plain EventArgs, so handlers take the current zoom from somewhere
        /// other than the args.
        /// </summary>
        internal static void OnZoomChanged(object sender, EventArgs args)
        {
            if (ZoomChanged != null)
                ZoomChanged(sender, args);
        }

        internal static event EndScrollDragEventHandler EndScrollDrag;
        /// <summary>
        /// EndScrollDrag and MoveScrollDrag pass the WPF mouse args on as received, so handlers can
        /// read position and button state from them.
        /// </summary>
        internal static void OnEndScrollDrag(object sender, MouseButtonEventArgs args)
        {
            if (EndScrollDrag != null)
                EndScrollDrag(sender, args);
        }

        internal static event MoveScrollDragEventHandler MoveScrollDrag;
        internal static void OnMoveScrollDrag(object sender, MouseEventArgs args)
        {
            if (MoveScrollDrag != null)
                MoveScrollDrag(sender, args);
        }

        internal static event CellsDragAndDropStartedEventHandler CellsDragAndDropStarted;
        /// <summary>
        /// The start, position changes and end of a cell drag are three separate events, so a
        /// handler that follows a whole drag must subscribe to all three.
        /// </summary>
        internal static void OnCellsDragAndDropStarted(object sender, EventArgs args)
        {
            if (CellsDragAndDropStarted != null)
                CellsDragAndDropStarted(sender, args);
        }

        internal static event CellsDragAndDropEndedEventHandler CellsDragAndDropEnded;
        /// <summary>
        /// The ended event carries CellsDragAndDropEventArgs, position changes carry RectEventArgs
        /// with the new Rect, and the start carries plain EventArgs.
        /// </summary>
        internal static void OnCellsDragAndDropEnded(object sender, CellsDragAndDropEventArgs args)
        {
            if (CellsDragAndDropEnded != null)
                CellsDragAndDropEnded(sender, args);
        }

        internal static event CellsDragAndDropPositionChangedEventHandler CellsDragAndDropPositionChanged;
        internal static void OnCellsDragAndDropPositionChanged(object sender, RectEventArgs args)
        {
            if (CellsDragAndDropPositionChanged != null)
                CellsDragAndDropPositionChanged(sender, args);
        }

        #endregion

        #region Document Window Events

        internal static event WindowIsClosingEventHandler WindowIsClosing;

        /// <summary>
        /// Window closing carries plain EventArgs; CanCloseApplication, below, is the one with a
        /// BooleanEventArgs payload.
        /// </summary>
        internal static void OnWindowIsClosing(object sender, EventArgs args)
        {
            if (WindowIsClosing != null)
                WindowIsClosing(sender, args);
        }

        internal static event CanCloseApplicationEventHandler CanCloseApplication;

        /// <summary>
        /// CanCloseApplication passes BooleanEventArgs; every handler gets the same instance, so
        /// the caller can inspect it after this returns.
        /// </summary>
        internal static void OnCanCloseApplication(object sender, BooleanEventArgs args)
        {
            if (CanCloseApplication != null)
                CanCloseApplication(sender, args);
        }

        internal static event OverlayStateChangedEventHandler OverlayStateChanged;
        /// <summary>
        /// OverlayStateChanged passes the caller's BooleanEventArgs through unchanged.
        /// </summary>
        internal static void OnOverlayStateChanged(object sender, BooleanEventArgs args)
        {
            if(OverlayStateChanged != null)
                OverlayStateChanged(sender, args);
        }

        #endregion

        #region Selection Indicator Events

        internal static event DefinedNamesChangedEventHandler DefinedNamesChanged;

        /// <summary>
        /// DefinedNamesChanged carries no details about which names changed.
        /// </summary>
        internal static void OnDefinedNamesChanged(object sender, EventArgs args)
        {
            if (DefinedNamesChanged != null)
                DefinedNamesChanged(sender, args);
        }

        #endregion

        #region Main View Events

        internal static event MainViewWillTakeFocusEventHandler MainViewWillTakeFocus;

        internal static void OnMainViewWillTakeFocus(object sender, EventArgs args)
        {
            // MainViewWillTakeFocus and MainViewShouldTakeFocus are separate events with plain
            // EventArgs, and this class does not tie one to the other.
            if (MainViewWillTakeFocus != null)
                MainViewWillTakeFocus(sender, args);
        }

        internal static event MainViewShouldTakeFocusEventHandler MainViewShouldTakeFocus;

        internal static void OnMainViewShouldTakeFocus(object sender, EventArgs args)
        {
            if (MainViewShouldTakeFocus != null)
                MainViewShouldTakeFocus(sender, args);
        }

        internal static event MainViewForbidTakingFocusEventHandler MainViewForbidTakingFocusOnSheetChange;

        /// <summary>
        /// The only main-view focus event with a payload, BooleanEventArgs; the will-take and
        /// should-take events carry plain EventArgs.
        /// </summary>
        internal static void OnMainViewForbidTakingFocusOnSheetChange(object sender, BooleanEventArgs args)
        {
            if (MainViewForbidTakingFocusOnSheetChange != null)
                MainViewForbidTakingFocusOnSheetChange(sender, args);
        }

        #endregion

        /// <summary>
        /// The event shares its name with its delegate type SelectionExpanded, as do several events
        /// below, such as OutlineHeaderSelected and the formula box events.
        /// </summary>
        internal static event SelectionExpanded SelectionExpanded;

        internal static void OnSelectionExpanded(object sender, SelectionExpandedEventArgs args)
        {
            if (SelectionExpanded != null)
                SelectionExpanded(sender, args);
        }


        internal static event RequestSheetNameEditingHandler RequestSheetNameEditing;
        /// <summary>
        /// Requests sheet-name editing with plain EventArgs, so the sheet is not identified in the
        /// args.
        /// </summary>
        internal static void OnRequestSheetNameEditing(object sender, EventArgs args)
        {
            if (RequestSheetNameEditing != null)
                RequestSheetNameEditing(sender, args);
        }

        #region Formula Events

        internal static event BadFormulaHandler BadFormula;
        /// <summary>
        /// BadFormula carries plain EventArgs, so the rejected formula is not in the args.
        /// </summary>
        internal static void OnBadFormula(object sender, EventArgs args)
        {
            if (BadFormula != null)
                BadFormula(sender, args);
        }

        internal static event ConditionalFormatsChangedHandler ConditionalFormatsChanged;

        internal static void OnConditionalFormatsChanged(object sender, EventArgs args)
        {
            if (ConditionalFormatsChanged != null)
                ConditionalFormatsChanged(sender, args);
        }

        #endregion

        #region Formula Box Events

        /// This event is raised for every excel error that was not caught in XlsxLib
        /// (= error that we haven't implemented in XlsxLib (QA has seen those), or that has no implementation at all (ex. Actual Excel errors users must deal with))
        /// Check ExcelErrorEventArgs for more details.
        /// This event will be raised regardless of the result returned by TreatException.
        /// If this event is not elevated (has no subscribers), the exception will be treated as usual. (See TreatException for more details)
        internal static event ExcelErrorHandler ExcelError;

        /// <summary>
        /// Synchronous, so every subscriber has seen the ExcelErrorEventArgs before this returns to
        /// the caller.
        /// </summary>
        internal static void OnExcelError(object sender, ExcelErrorEventArgs args)
        {
            if (ExcelError != null)
                ExcelError(sender, args);
        }

        #endregion

        #region References

        internal static event ReferenceBorderClickedHandler ReferenceBorderClicked;

        /// <summary>
        /// Passes ReferernceBorderClickedEventArgs, holding the clicked Side and the reference
        /// BoundingBox, through unchanged.
        /// </summary>
        internal static void OnReferenceBorderClicked(object sender, ReferernceBorderClickedEventArgs args)
        {
            if (ReferenceBorderClicked != null)
                ReferenceBorderClicked(sender, args);
        }

        internal static event CancelModeRequestedHandler CancelModeRequested;

        /// <summary>
        /// CancelModeRequested and EnterModeRequested both pass ModeEventArgs, whose mode field
        /// names the CurrentMode concerned.
        /// </summary>
        internal static void OnCancelModeRequested(object sender, ModeEventArgs args)
        {
            if (CancelModeRequested != null)
                CancelModeRequested(sender, args);
        }

        internal static event EnterModeRequestedHandler EnterModeRequested;

        internal static void OnEnterModeRequested(object sender, ModeEventArgs args)
        {
            if (EnterModeRequested != null)
                EnterModeRequested(sender, args);
        }

        #region Structured Table

        internal static event StructuredTableChangedEventHandler StructuredTableChanged;
        /// <summary>
        /// The IntEventArgs is supplied by the caller, not built here from an id.
        /// </summary>
        internal static void OnStructuredTableChanged(object sender, IntEventArgs args)
        {
            if (StructuredTableChanged != null)
                StructuredTableChanged(sender, args);
        }

        #endregion

        #endregion

        #region File Operations

        internal static event StartSaveFileEventHandler StartSaveFile;
        /// <summary>
        /// StartSaveFile and AutoFilterChanged carry plain EventArgs, so handlers get no details
        /// from the args.
        /// </summary>
        internal static void OnStartSaveFile(object sender, EventArgs args)
        {
            if (StartSaveFile != null)
                StartSaveFile(sender, args);
        }

        internal static event AutoFilterChangedEventHandler AutoFilterChanged;
        internal static void OnAutoFilterChanged(object sender, EventArgs args)
        {
            if (AutoFilterChanged != null)
                AutoFilterChanged(sender, args);
        }


        #endregion

        #region Chart Events

        internal static event SelectedChartTypeChangedHandler SelectedChartTypeChanged;
        /// <summary>
        /// SelectedChartTypeChanged and ActiveSheetColorChanged both pass plain EventArgs.
        /// </summary>
        internal static void OnSelectedChartTypeChanged(object sender, EventArgs args)
        {
            if (SelectedChartTypeChanged != null)
                SelectedChartTypeChanged(sender, args);
        }

        internal static event ActiveSheetColorChangedHandler ActiveSheetColorChanged;
        internal static void OnActiveSheetColorChanged(object sender, EventArgs args)
        {
            if (ActiveSheetColorChanged != null)
                ActiveSheetColorChanged(sender, args);
        }


        internal static event ChartPreviewRequestedHandler ChartPreviewRequested;
        /// <summary>
        /// ChartPreviewRequested carries ChartPreviewEventArgs, while its counterpart
        /// ChartPreviewCanceled carries plain EventArgs.
        /// </summary>
        internal static void OnChartPreviewRequested(object sender, ChartPreviewEventArgs args)
        {
            if (ChartPreviewRequested != null)
                ChartPreviewRequested(sender, args);
        }

        internal static event ChartPreviewCanceledHandler ChartPreviewCanceled;
        internal static void OnChartPreviewCanceled(object sender, EventArgs args)
        {
            if (ChartPreviewCanceled != null)
                ChartPreviewCanceled(sender, args);
        }

        #endregion

        #region Print Area Drag

        internal static event PrintOptionsChangedHandler PrintOptionsChanged;
        /// <summary>
        /// Uses the same null check and synchronous call as the other raisers, written with braces.
        /// </summary>
        internal static void OnPrintOptionsChanged(object sender, EventArgs args)
        {
            if (PrintOptionsChanged != null)
            {
                PrintOptionsChanged(sender, args);
            }
        }
        #endregion

        #region Shared Settings

        internal static event SharedSettingsChangedHandler SharedSettingsChanged;
        /// <summary>
        /// Forwards the PropertyChangedEventArgs as received, so handlers can tell from its
        /// PropertyName which shared setting changed.
        /// </summary>
        internal static void OnSharedSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (SharedSettingsChanged != null)
                SharedSettingsChanged(sender, args);
        }

        internal static event PrinterChangedHandler PrinterChanged;
        /// <summary>
        /// PrinterChanged, grouped with the shared settings, passes plain EventArgs instead of
        /// PropertyChangedEventArgs.
        /// </summary>
        internal static void OnPrinterChanged(object sender, EventArgs args)
        {
            if (PrinterChanged != null)
                PrinterChanged(sender, args);
        }

        #endregion

        internal static event OutlineHeaderSelected OutlineHeaderSelected;
        /// <summary>
        /// Both outline events pass OutlineSelectionEventArgs, whose IsForRows flag separates rows
        /// from columns and whose Index is set by the raiser.
        /// </summary>
        internal static void OnOutlineHeaderSelected(object sender ,OutlineSelectionEventArgs args)
        {
            if (OutlineHeaderSelected != null)
                OutlineHeaderSelected(sender, args);
        }

        internal static event OutlineGroupButtonPressed OutlineGroupButtonPressed;
        internal static void OnOutlineGroupButtonPressed(object sender ,OutlineSelectionEventArgs args)
        {
            if (OutlineGroupButtonPressed != null)
                OutlineGroupButtonPressed(sender, args);
        }

        internal static event CopyCutRangeChangedHandler CopyCutRangeChanged;
        /// <summary>
        /// CopyCutRangeChanged, ClipboardChanged, FiltersChanged and TopLeftPositionChanged use
        /// delegates that take only a sender, so no args object is passed.
        /// </summary>
        internal static void OnCopyCutRangeChanged(object sender)
        {
            if (CopyCutRangeChanged != null)
                CopyCutRangeChanged(sender);
        }

        // first implementation introduced to mark r-to-l state on sheet properties window
        internal static event ActiveSheetRtlChangedHandler ActiveSheetRtlChanged;
        /// <summary>
        /// Carries plain EventArgs; handlers read the active sheet's right-to-left state
        /// themselves.
        /// </summary>
        internal static void OnActiveSheetRtlChanged(object sender, EventArgs args)
        {
            if (ActiveSheetRtlChanged != null)
                ActiveSheetRtlChanged(sender, args);
        }


        internal static event TopFormulaBoxShouldTakeFocusHandler TopFormulaBoxShouldTakeFocus;
        /// <summary>
        /// TopFormulaBoxShouldTakeFocus and LastFormulaBoxShouldTakeFocus are separate events, each
        /// with plain EventArgs.
        /// </summary>
        internal static void OnTopFormulaBoxShouldTakeFocus(object sender, EventArgs args)
        {
            if (TopFormulaBoxShouldTakeFocus != null)
                TopFormulaBoxShouldTakeFocus(sender, args);
        }

        internal static event LastFormulaBoxShouldTakeFocusHandler LastFormulaBoxShouldTakeFocus;
        internal static void OnLastFormulaBoxShouldTakeFocus(object sender, EventArgs args)
        {
            if (LastFormulaBoxShouldTakeFocus != null)
                LastFormulaBoxShouldTakeFocus(sender, args);
        }


        internal static event CloseFunctionsHandler CloseFunctions;
        /// <summary>
        /// CloseFunctions uses its own delegate type with an explicit null check, while its
        /// counterpart ShowFunctions below uses EventHandler.
        /// </summary>
        internal static void OnCloseFunctions(object sender, EventArgs args)
        {
            if (CloseFunctions != null)
                CloseFunctions(sender, args);
        }

        /// <summary>
        /// ShowFunctions uses the standard EventHandler with the null-conditional form, which reads
        /// the event field once and skips the call when it is null.
        /// </summary>
        internal static event EventHandler ShowFunctions;
        internal static void OnShowFunctions(object sender, EventArgs args)
        {
            ShowFunctions?.Invoke(sender, args);
        }

        #region Undo/Redo Events

        internal static event UndoRedoEventHandler UndoRedoEvent;

        /// <summary>
        /// UndoRedoEvent and UndoRedoFinished share UndoRedoEventHandler and UndoRedoEventArgs, and
        /// FormulaBoxUndoRedo below reuses the same args type.
        /// </summary>
        internal static void OnUndoRedoEventHandler(object sender, UndoRedoEventArgs args)
        {
            if (UndoRedoEvent != null)
                UndoRedoEvent(sender, args);
        }

        internal static event UndoRedoEventHandler UndoRedoFinished;

        /// <summary>
        /// Raised through a different event than OnUndoRedoEventHandler, with the same args type.
        /// </summary>
        internal static void OnUndoRedoEventFinished(object sender, UndoRedoEventArgs args)
        {
            if (UndoRedoFinished != null)
                UndoRedoFinished(sender, args);
        }

        #endregion

        #region Clipboard

        internal static event ClipboardChangedHandler ClipboardChanged;

        /// <summary>
        /// Public raiser over an internal event; it takes only the sender.
        /// </summary>
        public static void OnClipboardChanged(object sender)
        {
            if (ClipboardChanged != null)
                ClipboardChanged(sender);
        }

        #endregion

        #region Protection shield host dependencies

        internal static event ActiveSheetProtectionChangedHandler ActiveSheetProtectionChanged;

        /// <summary>
        /// Carries plain EventArgs; handlers query the active sheet's protection state themselves.
        /// </summary>
        internal static void OnActiveSheetProtectionChanged(object sender, EventArgs args)
        {
            if (ActiveSheetProtectionChanged != null)
                ActiveSheetProtectionChanged(sender, args);
        }

        #endregion

        #region SheetRenamed

        internal static event SheetRenamedHandler SheetRenamed;
        /// <summary>
        /// The IntEventArgs comes from the caller, and SheetRenamedHandler receives it unchanged.
        /// </summary>
        internal static void OnSheetRenamed(object sender, IntEventArgs e)
        {
            if (SheetRenamed != null)
                SheetRenamed(sender, e);
        }


        #endregion
        #region FiltersChanged

        internal static event FiltersChangedHandler FiltersChanged;
        /// <summary>
        /// Takes only a sender, so no filter details travel with the notification.
        /// </summary>
        internal static void OnFiltersChanged(object sender)
        {
            if (FiltersChanged != null)
                FiltersChanged(sender);
        }
        #endregion

        #region TopLeftPositionChanged
        internal static event TopLeftPositionChangedHandler TopLeftPositionChanged;
        internal static void OnTopLeftPositionChanged(object sender)
        {
            if (TopLeftPositionChanged != null)
                TopLeftPositionChanged(sender);
        }
        #endregion

        #region ShapeSidebarChange
        internal static event ShapeSidebarChangedHandler ShapeSidebarChanged;
        /// <summary>
        /// ShapeSidebarChanged, SideBarClosed and SideBarOpen forward PropertyChangedEventArgs,
        /// while the shape fill and font events carry plain EventArgs.
        /// </summary>
        internal static void OnShapeSidebarChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (ShapeSidebarChanged != null)
                ShapeSidebarChanged(sender, e);
        }
        #endregion

        #region ShapeFillChange
        internal static event ShapeFillChangedHandler ShapeFillChanged;
        internal static void OnShapeFillChanged(object sender, EventArgs e)
        {
            if (ShapeFillChanged != null)
                ShapeFillChanged(sender, e);
        }
        #endregion

        #region ShapeFontChange
        internal static event ShapeFontChangedHandler ShapeFontChanged;
        internal static void OnShapeFontChanged(object sender, EventArgs e)
        {
            if (ShapeFontChanged != null)
                ShapeFontChanged(sender, e);
        }
        #endregion

        #region SideBarClosed
        internal static event SideBarClosedHandler SideBarClosed;
        internal static void OnSideBarClosed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (SideBarClosed != null)
                SideBarClosed(sender, e);
        }
        #endregion

        #region SideBarOpen
        internal static event SideBarOpenHandler SideBarOpen;
        internal static void OnSideBarOpen(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (SideBarOpen != null)
                SideBarOpen(sender, e);
        }
        #endregion


        #region PivotExpand button pressed
        internal static event PivotExpandButtonPressed PivotExpandButtonPressed;
        /// <summary>
        /// Uses ?.Invoke with plain EventArgs, so no pivot or button data reaches handlers through
        /// the args.
        /// </summary>
        internal static void OnPivotExpandButtonPressed(object sender, EventArgs args)
        {
            PivotExpandButtonPressed?.Invoke(sender, args);
        }
        #endregion


        #region Formula bar
        internal static event FormulaBoxEditorUpdate FormulaBoxEditorUpdate;
        /// <summary>
        /// The formula box raisers use ?.Invoke and forward their specific args types unchanged.
        /// </summary>
        internal static void OnFormulaBoxEditorUpdate(object sender, FormulaBoxEditorUpdateEventArgs args)
        {
            FormulaBoxEditorUpdate?.Invoke(sender, args);
        }

        internal static event FormulaBoxFontUpdate FormulaBoxFontUpdate;
        internal static void OnFormulaBoxFontUpdate(object sender, FormulaBoxFontUpdateEventArgs args)
        {
            FormulaBoxFontUpdate?.Invoke(sender, args);
        }

        internal static event FormulaBoxSelectedFontChanged FormulaBoxSelectedFontChanged;
        internal static void OnFormulaBoxSelectedFontChanged(object sender, FormulaBoxSelectedFontChangedEventArgs args)
        {
            FormulaBoxSelectedFontChanged?.Invoke(sender, args);
        }

        internal static event FormulaBoxSelectionChanged FormulaBoxSelectionChanged;
        internal static void OnFormulaBoxSelectionChanged(object sender, FormulaBoxSelectionChangedEventArgs args)
        {
            FormulaBoxSelectionChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// Public, unlike most events here, so subscribers outside the assembly can attach, while
        /// OnReturnFocus itself stays internal.
        /// </summary>
        public static event ReturnFocus ReturnFocus;
        internal static void OnReturnFocus(object sender, EventArgs args)
        {
            ReturnFocus?.Invoke(sender, args);
        }

        internal static event FormulaBoxEditingStarted FormulaBoxEditingStarted;
        internal static void OnFormulaBoxEditingStarted(object sender, EventArgs args)
        {
            FormulaBoxEditingStarted?.Invoke(sender, args);
        }

        internal static event FormulaBoxRequestFontFormatDialog FormulaBoxRequestFontFormatDialog;
        internal static void OnFormulaBoxRequestFontFormatDialog(object sender, FormulaBoxRequestFontFormatDialogEventArgs args)
        {
            FormulaBoxRequestFontFormatDialog?.Invoke(sender, args);
        }

        internal static event FormulaBoxRequestPaste FormulaBoxRequestPaste;
        internal static void OnFormulaBoxRequestPaste(object sender, FormulaBoxRequestPasteEventArgs args)
        {
            FormulaBoxRequestPaste?.Invoke(sender, args);
        }

        internal static event FormulaBoxUndoRedo FormulaBoxUndoRedo;
        internal static void OnFormulaBoxUndoRedo(object sender, UndoRedoEventArgs args)
        {
            FormulaBoxUndoRedo?.Invoke(sender, args);
        }

        internal static event FormulaBoxUndoRedoState FormulaBoxUndoRedoState;
        /// <summary>
        /// Carries UndoRedoStateEventArgs, a different type from the UndoRedoEventArgs used by
        /// FormulaBoxUndoRedo.
        /// </summary>
        internal static void OnFormulaBoxUndoRedoState(object sender, UndoRedoStateEventArgs args)
        {
            FormulaBoxUndoRedoState?.Invoke(sender, args);
        }

        #endregion

        #region UI message dispatch

        internal static event LongOperationEndedHandler LongOperationEnded;
        /// <summary>
        /// LongOperationEnded carries plain EventArgs and is raised synchronously like the rest of
        /// this region.
        /// </summary>
        internal static void OnLongOperationEnded(object sender, EventArgs args)
        {
            LongOperationEnded?.Invoke(sender, args);
        }

        internal static event ExternalFilesChangedHandler ExternalFilesChanged;
        internal static void OnExternalFilesChanged(object sender, EventArgs args)
        {
            ExternalFilesChanged?.Invoke(sender, args);
        }

        internal static event ChartDataRangeChangedHandler ChartDataRangeChanged;
        internal static void OnChartDataRangeChanged(object sender, EventArgs args)
        {
            ChartDataRangeChanged?.Invoke(sender, args);
        }

        internal static event ChartRefsChangedHandler ChartRefsChanged;
        internal static void OnChartRefsChanged(object sender, EventArgs args)
        {
            ChartRefsChanged?.Invoke(sender, args);
        }

        internal static event ActiveCellCommentChangedHandler ActiveCellCommentChanged;
        internal static void OnActiveCellCommentChanged(object sender, EventArgs args)
        {
            ActiveCellCommentChanged?.Invoke(sender, args);
        }

        internal static event DocumentClosedEventHandler DocumentClosed;
        internal static void OnDocumentClosed(object sender, EventArgs args)
        {
            DocumentClosed?.Invoke(sender, args);
        }

        internal static event FilterAppliedEventHandler FilterApplied;
        /// <summary>
        /// FilterApplied is the only event in this region with a dedicated args type,
        /// FilterAppliedEventArgs; the rest pass plain EventArgs.
        /// </summary>
        internal static void OnFilterApplied(object sender, FilterAppliedEventArgs args)
        {
            FilterApplied?.Invoke(sender, args);
        }

        internal static event ShapeEditorCancelEditingEventHandler ShapeEditorCancelEditing;
        internal static void OnShapeEditorCancelEditing(object sender, EventArgs args)
        {
            ShapeEditorCancelEditing?.Invoke(sender, args);
        }

        #endregion

        /// <summary>
        /// Occurs when the active theme variant has been switched and the UI should refresh palette-derived brushes.
        /// </summary>
        public static event EventHandler ThemeChanged;
        /// <summary>
        /// Public raiser and event using the standard EventHandler, so code outside the assembly
        /// can both raise and handle theme switches.
        /// </summary>
        public static void OnThemeChanged(object sender, EventArgs args)
        {
            ThemeChanged?.Invoke(sender, args);
        }

        #region Comment Events

        internal static event CommentChangedHandler CommentChanged;
        /// <summary>
        /// CommentChanged passes CommentChangedEventArgs, while the other events in this region,
        /// including ErrorCheckShown and ValidationsUpdated, carry plain EventArgs.
        /// </summary>
        internal static void OnCommentChanged(object sender, CommentChangedEventArgs args)
        {
            CommentChanged?.Invoke(sender, args);
        }

        internal static event ValidationsUpdatedHandler ValidationsUpdated;
        internal static void OnValidationsUpdated(object sender, EventArgs args)
        {
            ValidationsUpdated?.Invoke(sender, args);
        }

        internal static event EventHandler ErrorCheckShown;
        /// <summary>
        /// Uses the standard EventHandler type rather than a dedicated delegate.
        /// </summary>
        internal static void OnErrorCheckShown(object sender, EventArgs args)
        {
            ErrorCheckShown?.Invoke(sender, args);
        }

        internal static event HideCommentPopupsRequestedHandler HideCommentPopupsRequested;
        internal static void OnHideCommentPopupsRequested(object sender, EventArgs args)
        {
            // Hiding comment popups and re-editing a comment are requested through two separate
            // events with plain EventArgs.
            HideCommentPopupsRequested?.Invoke(sender, args);
        }

        internal static event ReeditCommentRequestedHandler ReeditCommentRequested;
        internal static void OnReeditCommentRequested(object sender, EventArgs args)
        {
            ReeditCommentRequested?.Invoke(sender, args);
        }

        #endregion


        #region Make selection visible - scroll to selection.
        internal static event MakeSelectionVisibleHandler MakeSelectionVisible;
        /// <summary>
        /// Synchronous, unlike OnSelectionChanged, so every handler has finished by the time this
        /// returns.
        /// </summary>
        internal static void OnMakeSelectionVisible(object sender, EventArgs args)
        {
            if (MakeSelectionVisible != null)
                MakeSelectionVisible(sender, args);
        }
        #endregion

        #region Cell Checkbox events

        internal static event CellCheckBoxPressedHandler CellCheckBoxPressed;

        /// <summary>
        /// Plain EventArgs only, so the args give handlers no cell information.
        /// </summary>
        internal static void OnCellCheckBoxPressed(object sender, EventArgs args)
        {
            if (CellCheckBoxPressed != null)
                CellCheckBoxPressed(sender, args);
        }

        #endregion
    }
}
