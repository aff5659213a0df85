/*
 * Takes document events from the native library through the EventsSubscriber override and queues
 * each one onto a WPF dispatcher, so the handling runs later on that dispatcher's thread and not
 * on the caller's. HandleEventOnNextRunCycle then works in two ordered steps. First it hands the
 * event back to ExcelLib.DeliverEvent with a target object chosen by event type. Then it raises
 * the matching notification on GlobalControlEvents or on one of this class's own three events. The
 * only shared state it touches is the IsInLongOperation flag on
 * ViewModelsFactory.DocumentViewModel, which it sets and never clears.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using OfficeSuite;

namespace Spreadsheet.EventSources
{
    /// <summary>
    /// Subscriber for native document events; its three events carry formula and redraw
    /// notifications that do not go through GlobalControlEvents.
    /// </summary>
    class ExcelEventsBridge:EventsSubscriber
    {

        #region events

        /// <summary>
        /// Raised with EventArgs.Empty when an evtFmlUpdate event is handled.
        /// </summary>
        internal event FormulaUpdatedEventHandler FormulaUpdated;
        protected void OnFormulaUpdated(EventArgs args)
        {
            if (FormulaUpdated != null)
            {
                FormulaUpdated(this, args);
            }
        }

        /// <summary>
        /// Internal, unlike the other two raisers, so code outside this class can raise it; nothing
        /// in this class calls OnFormulaError.
        /// </summary>
        internal event FormulaErrorEventHandler FormulaError;
        internal void OnFormulaError(EventArgs args)
        {
            if (FormulaError != null)
            {
                FormulaError(this, args);
            }
        }

        /// <summary>
        /// Raised with EventArgs.Empty when an evtCellsNeedsRedraw event is handled.
        /// </summary>
        internal event CellsNeedRedrawEventHandler CellsNeedRedraw;
        protected void OnCellsNeedRedraw(EventArgs args)
        {
            if (CellsNeedRedraw != null)
            {
                CellsNeedRedraw(this, args);
            }
        }

        #endregion

        #region ctor

        internal ExcelEventsBridge()
        {
            
        }
        

        #endregion

        /// <summary>
        /// Runs on the dispatcher thread after OnEvent has queued it. Each event goes through both
        /// switches in order, so the native delivery finishes before any managed notification is
        /// raised. The method returns true in every case, including for unknown event types.
        /// </summary>
        internal bool HandleEventOnNextRunCycle(int EventType, DocEventData data)
        {
            switch ((EDocEvents)EventType)
            {
                case EDocEvents.evtGenericCallback:
                case EDocEvents.evtLongFunctionCall:
                    // The flag is set before DeliverEvent, so code that runs during delivery
                    // already sees the long operation. Nothing in this method resets it.
                    ViewModelsFactory.DocumentViewModel.IsInLongOperation = true;

                    ExcelLib.DeliverEvent(EventType, data, ViewModelsFactory.DocumentViewModel);
                    break;
                case EDocEvents.evtFormulaError:
                    // A new FormulaErrorAsync is built for each event and given this bridge.
                    ExcelLib.DeliverEvent(EventType, 
                                    data, 
                                    new FormulaErrorAsync(this));
                    break;
                case EDocEvents.evtDataValidationTouched:
                    ExcelLib.DeliverEvent(EventType, 
                                    data, 
                                    new DataValidationAsync(this));
                    break;
                default:
                    // Every other event type is delivered with no target object.
                    ExcelLib.DeliverEvent(EventType, data, null);
                    break;
            }


            // Event types not listed fall through to default and raise nothing. The errCode field
            // carries a different payload per case: a task result, a progress amount, a sheet
            // index or an object id.
            switch ((EDocEvents)EventType)
            {
                case EDocEvents.evtDocLoaded:

                    GlobalControlEvents.OnDocumentLoaded(this, EventArgs.Empty);
                    break;
                case EDocEvents.evtAsyncTaskFinished:
                    // The async command is finished in the library before listeners are told, so
                    // handlers see the command already completed.
                    ExcelLib.FinishAsyncCommand(data.errCode);
                    GlobalControlEvents.OnAsyncTaskFinished(this, new AsyncTaskFinishedEventArgs() { result = data.errCode });
                    break;
                
                case EDocEvents.evtObjectSelected:
                    GlobalControlEvents.OnObjectSelected(this, data.errCode);
                    break;
                case EDocEvents.evtFmlUpdate:
                    OnFormulaUpdated(EventArgs.Empty);
                    break;
                case EDocEvents.evtProgressShow:
                    GlobalControlEvents.OnProgressShow(this,
                                                new ProgressEventArgs() { progressIncrement = data.errCode });
                    break;
                case EDocEvents.evtProgressHide:
                    GlobalControlEvents.OnProgressHide(this, 
                                                new ProgressEventArgs() { progressIncrement = data.errCode });
                    break;
                case EDocEvents.evtProgressIncrement:
                    GlobalControlEvents.OnProgressIncrement(this,
                                                new ProgressEventArgs() { progressIncrement = data.errCode });
                    break;
                case EDocEvents.evtProgressFill:
                    GlobalControlEvents.OnProgressFill(this,
                                                new ProgressEventArgs() { progressIncrement = data.errCode});
                    break;
                case EDocEvents.evtCellsNeedsRedraw:
                    OnCellsNeedRedraw(EventArgs.Empty);
                    break;
                case EDocEvents.evtActiveSheet:
                    GlobalControlEvents.OnActiveSheetChanged(this, EventArgs.Empty);
                    break;
                case EDocEvents.evtSheetInserted:
                    GlobalControlEvents.OnSheetInserted(this,
                                                new SheetInsertedEventArgs() { InsertedSheetIndex = data.errCode });
                    break;

                case EDocEvents.evtSheetDeleted:
                    GlobalControlEvents.OnSheetDeleted(this, 
                                                new SheetDeletedEventArgs() { DeletedSheetIndex = data.errCode });
                    break;

                case EDocEvents.evtCopyCutRangeChanged:
                    GlobalControlEvents.OnCopyCutRangeChanged(this);
                    break;
                case EDocEvents.evtRtlViewChanged:
                    GlobalControlEvents.OnActiveSheetRtlChanged(this, EventArgs.Empty);
                    break;
                case EDocEvents.evtSheetVisiblityChanged:
                    GlobalControlEvents.OnSheetsChanged(this, EventArgs.Empty);
                    break;
                case EDocEvents.evtClipboardChanged:
                    GlobalControlEvents.OnClipboardChanged(this);
                    break;
                case EDocEvents.evtSheetRenamed:
                    // Renames report the sheet in sh1, not in errCode.
                    GlobalControlEvents.OnSheetRenamed(this, new IntEventArgs(data.sh1));
                    break;
                case EDocEvents.evtFiltersChanged:
                    GlobalControlEvents.OnFiltersChanged(this);
                    break;
                case EDocEvents.evtNamesChanged:
                    GlobalControlEvents.OnDefinedNamesChanged(this, EventArgs.Empty);
                    break;
                case EDocEvents.evtPrintOptionsChanged:
                    GlobalControlEvents.OnPrintOptionsChanged(this, EventArgs.Empty);
                    break;
                case EDocEvents.evtComment:
                    GlobalControlEvents.OnCommentChanged(this, null);
                    break;
                case EDocEvents.evtFilterApplied:
                    // For filter results, row1 holds the count of visible filtered rows and col1
                    // holds the count of all rows considered.
                    GlobalControlEvents.OnFilterApplied(this, 
                                                new FilterAppliedEventArgs()
                                        {
                                            VisibleFilteredRows = data.row1,
                                            AllRowsForFiltering = data.col1,
                                        });
                    break;                
                
                case EDocEvents.evtDataValidationsUpdated:
                    GlobalControlEvents.OnValidationsUpdated(this, null);
                    break;
                case EDocEvents.evtErrorCheckShown:
                    GlobalControlEvents.OnErrorCheckShown(this, EventArgs.Empty);
                    break;
                default:
                    break;
            }

            return true;
        }

        #region implementation of EventsSubscriber
        /// <summary>
        /// May be called on any thread. When no WPF Application or dispatcher exists,
        /// Dispatcher.CurrentDispatcher returns the calling thread's dispatcher, creating one if
        /// needed. The method returns true at once, before the event has been handled.
        /// </summary>
        public override bool OnEvent(int EventType, DocEventData data, String docId)
        {
            Dispatcher d = null;

            if(Application.Current == null ||
                Application.Current.Dispatcher == null)
            {
                d = Dispatcher.CurrentDispatcher;
            }
            else
            {
                d = Application.Current.Dispatcher;
            }

            // BeginInvoke only queues the work. The closure captures EventType and data, so the
            // handler uses the values from this call.
            d.BeginInvoke(new Action(() =>
                {
                    HandleEventOnNextRunCycle(EventType, data);
                }));
                
            return true;
        }

        /// <summary>
        /// Nothing is held that needs releasing.
        /// </summary>
        public override void Release()
        {
        }
        #endregion
    }
}
