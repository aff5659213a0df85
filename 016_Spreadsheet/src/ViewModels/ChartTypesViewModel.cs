/*
 * Lists the chart types the user can insert or apply, and keeps the selected entry in step with
 * whatever chart the sheet has selected. The apply commands either change the selected chart's
 * type through the chart editor or insert a new chart. A new chart goes into the current sheet or,
 * deferred to idle time, into a new sheet. Global events for selection, removal and type change
 * re-sync the selection. Chart preview requests are queued on the shapes preview manager after
 * pending edits are cancelled under the shape editor lock. Initialize subscribes to these events
 * and Shutdown unsubscribes the same four handlers.
 */
using DocumentLibrary;
using ExcelApp;
using ExcelLibInterop;
using QuareFen;
using MiraLor.Commands;
using MiraLor;
using OfficeSuite.Localization.Resources;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Preview;
using Spreadsheet.ViewModels.ShapesPreview;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Spreadsheet.ViewModels
{
    public class ChartTypesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Filled once in CommonInit with one entry per supported InsertType; entries sharing a
        /// label end up in the same group of CollectionView.
        /// </summary>
        public ObservableCollection<ChartTypeDescription> ChartTypes { get; set; }

        /// <summary>
        /// Backing field for SelectedChartTypeItem; stays null while no chart is selected or after
        /// an object is removed.
        /// </summary>
        ChartTypeDescription _selectedChartTypeItem = null;

        /// <summary>
        /// Default view of ChartTypes grouped by each entry's Group property, built in CommonInit.
        /// </summary>
        public ICollectionView CollectionView { get; set; }

        /// <summary>
        /// CanExecute for the two insert commands: they are disabled while the graphics view model
        /// reports an invalid chart selection.
        /// </summary>
        private bool CanApplyChart(object p)
        {
            return !ViewModelsFactory.GraphicsViewModel.IsInvalidChartSelected;
        }

        /// <summary>
        /// Returns true only when a chart is selected, the editor accepts the new type and the
        /// change commits. A refused type shows an error message. A failed commit is rolled back if
        /// the editor is still mid-change, so no half-open change is left behind.
        /// </summary>
        public bool ChangeChartType(InsertType chartType)
        {
            var chartEditor = ExcelUIChartEditor.Instance;
            if (chartEditor.hasChartSelection())
            {
                if (chartEditor.canChangeChartType(chartType))
                {
                    // The change has to be wrapped in begin/commit for the editor to apply it as
                    // one edit.
                    chartEditor.beginChanges();
                    chartEditor.changeChartType(chartType);
                    if (!chartEditor.commitChanges())
                    {
                        if (chartEditor.isPerformingChanges())
                            chartEditor.cancelChanges();
                    }
                    else
                    {
                        // Logging and the global notification happen only after a successful
                        // commit, so listeners never see a type that was rolled back.
                        ChartAnalytics.LogAction("ChangeChartType", chartType);
                        GlobalControlEvents.OnSelectedChartTypeChanged(this, EventArgs.Empty);
                        return true;
                    }
                }
                else
                {
                    GaldeTix.Show(OfficeStrings.Err_ChangeChartType, QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName);
                }
            }

            return false;
        }

        /// <summary>
        /// Shared body of all three apply commands; does nothing when no entry is selected. With a
        /// chart selected it changes that chart's type; otherwise it inserts a new chart if the
        /// library allows one, either in place or in a new sheet.
        /// </summary>
        private void DoInsertChartImpl(bool in_new_sheet)
        {
            if (SelectedChartTypeItem != null)
            {
                IChartEditor chartEditor = ExcelUIChartEditor.Instance;

                if (chartEditor.hasChartSelection())
                {
                    // On failure the selection is reset to the entry matching the chart's actual
                    // type (or null if none matches), so the list does not show a type that was
                    // not applied.
                    if (ChangeChartType(SelectedChartTypeItem.ChartType))
                        ViewModelsFactory.ChartDataOptionsViewModel.setSelectedChartTypeItem(SelectedChartTypeItem);
                    else
                        SelectedChartTypeItem = ChartTypes.FirstOrDefault(p => p.ChartType == chartEditor.getChartType());
                    GlobalControlEvents.OnSelectedObjectNeedsRedraw(this, new IntEventArgs(-4));
                }
                else if (ExcelLib.CanInsertChart())
                {
                    // The data options view model is given the chosen entry before the insert
                    // runs, so it already knows the type when the chart appears.
                    ViewModelsFactory.ChartDataOptionsViewModel.setSelectedChartTypeItem(SelectedChartTypeItem);

                    if (in_new_sheet)
                    {
                        // The entry is copied to a local so the deferred insert uses the type
                        // chosen now, even if SelectedChartTypeItem changes before the dispatcher
                        // runs it.
                        var type = SelectedChartTypeItem;
                        // SystemIdle priority postpones the new-sheet insert until the dispatcher
                        // has finished its pending higher-priority work.
                        Application.Current.Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.SystemIdle,

                            new Action(
                            () =>
                            {
                                ExcelCommands.InsertChartInNewSheet.Execute(type, null);
                            }
                            ));
                    }
                    else
                        ExcelCommands.InsertChart.Execute(SelectedChartTypeItem, null);
                }
            }
        }

        /// <summary>
        /// Inserts in a new sheet; a ChartTypeDescription argument first becomes the selected
        /// entry, any other argument keeps the current selection.
        /// </summary>
        [EditCommand(Name = "ApplyCommandInNewSheet", Factory = "ViewModelsFactory.EditCommandFactory()", CanExecute = "CanApplyChart")]
        private void DoInsertChartInNewSheet(object p)
        {
            var chart_type = p as ChartTypeDescription;

            if (chart_type != null)
            {
                SelectedChartTypeItem = chart_type;
            }

            DoInsertChartImpl(true);
        }

        /// <summary>
        /// Same as above but inserts into the current sheet.
        /// </summary>
        [EditCommand(Name = "ApplyCommand", Factory = "ViewModelsFactory.EditCommandFactory()", CanExecute = "CanApplyChart")]
        private void DoInsertChart(object p)
        {
            var chart_type = p as ChartTypeDescription;

            if (chart_type != null)
            {
                SelectedChartTypeItem = chart_type;
            }

            DoInsertChartImpl(false);
        }

        /// <summary>
        /// Applies to the selected chart without the invalid-selection check; when no chart is
        /// selected and a chart sheet is active, the new chart goes into a new sheet.
        /// </summary>
        [EditCommand(Name = "ApplyCommandOnSelectedChart", Factory = "ViewModelsFactory.EditCommandFactory()")]
        private void DoModifySelectedChart(object p)
        {
            var chart_type = p as ChartTypeDescription;

            if (chart_type != null)
            {
                SelectedChartTypeItem = chart_type;
            }

            DoInsertChartImpl(ExcelLib.IsChartSheetActive());
        }

        public ChartTypeDescription SelectedChartTypeItem
        {
            get { return _selectedChartTypeItem; }
            // Raises PropertyChanged only when the value actually changes, so re-assigning the
            // same entry from event handlers causes no extra UI updates.
            set
            {
                if (value != _selectedChartTypeItem)
                {
                    _selectedChartTypeItem = value;
                    RaisePropertyChanged("SelectedChartTypeItem");
                }
            }
        }

        private ICommand __applyCommandInNewSheet;
        public ICommand ApplyCommandInNewSheet
        {
            // Built lazily on first access and cached, so bindings always get the same command
            // instance.
            get { return __applyCommandInNewSheet ?? (__applyCommandInNewSheet = ViewModelsFactory.EditCommandFactory().Create(new DelegateCommand(DoInsertChartInNewSheet, CanApplyChart))); }
        }

        private ICommand __applyCommand;
        public ICommand ApplyCommand
        {
            get { return __applyCommand ?? (__applyCommand = ViewModelsFactory.EditCommandFactory().Create(new DelegateCommand(DoInsertChart, CanApplyChart))); }
        }


        private ICommand __applyCommandOnSelectedChart;
        public ICommand ApplyCommandOnSelectedChart
        {
            get { return __applyCommandOnSelectedChart ?? (__applyCommandOnSelectedChart = ViewModelsFactory.EditCommandFactory().Create(new DelegateCommand(DoModifySelectedChart))); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Must run before the view model is used; it builds ChartTypes and CollectionView and
        /// subscribes to global events.
        /// </summary>
        public void Initialize()
        {
            CommonInit();
        }

        /// <summary>
        /// Detaches exactly the four handlers attached in CommonInit so the global event source no
        /// longer keeps this instance alive.
        /// </summary>
        public void Shutdown()
        {
            GlobalControlEvents.ObjectSelected -= GlobalControlEvents_ObjectSelected;
            GlobalControlEvents.ObjectRemoved -= GlobalControlEvents_ObjectRemoved;
            GlobalControlEvents.SelectedChartTypeChanged -= GlobalControlEvents_SelectedChartTypeChanged;
            GlobalControlEvents.ChartPreviewRequested -= GlobalControlEvents_ChartPreviewRequested;
        }

        private void CommonInit()
        {
            ChartTypes =
                new ObservableCollection<ChartTypeDescription>
                {
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.COLUMN_CLUSTERED),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.COLUMN_STACKED),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.COLUMN_STACKED_PERCENT),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.COLUMN_CLUSTERED_3D),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.COLUMN_STACKED_3D),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.COLUMN_STACKED_PERCENT_3D),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.COLUMN_3D),

                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.BAR_CLUSTERED),
                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.BAR_STACKED),
                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.BAR_STACKED_PERCENT),
                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.BAR_CLUSTERED_3D),
                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.BAR_STACKED_3D),
                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.BAR_STACKED_PERCENT_3D),

                    new ChartTypeDescription(OfficeStrings.Label_Line, InsertType.LINE),
                    new ChartTypeDescription(OfficeStrings.Label_Line, InsertType.LINE_STACKED),
                    new ChartTypeDescription(OfficeStrings.Label_Line, InsertType.LINE_STACKED_PERCENT),
                    new ChartTypeDescription(OfficeStrings.Label_Line, InsertType.LINE_3D),

                    new ChartTypeDescription(OfficeStrings.Label_LineWithMarkers, InsertType.LINE_MARKERS),
                    new ChartTypeDescription(OfficeStrings.Label_LineWithMarkers, InsertType.LINE_STACKED_MARKERS),
                    new ChartTypeDescription(OfficeStrings.Label_LineWithMarkers, InsertType.LINE_STACKED_PERCENT_MARKERS),

                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.AREA),
                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.AREA_STACKED),
                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.AREA_STACKED_PERCENT),
                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.AREA_3D),
                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.AREA_STACKED_3D),
                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.AREA_STACKED_PERCENT_3D),

                    new ChartTypeDescription(OfficeStrings.Label_Pie, InsertType.PIE),
                    new ChartTypeDescription(OfficeStrings.Label_Pie, InsertType.PIE_3D),
                    new ChartTypeDescription(OfficeStrings.Label_Pie, InsertType.PIE_PIE_OF),
                    new ChartTypeDescription(OfficeStrings.Label_Pie, InsertType.PIE_BAR_OF),
                    new ChartTypeDescription(OfficeStrings.Label_Pie, InsertType.DOUGHNUT),

                    new ChartTypeDescription(OfficeStrings.Label_Scatter, InsertType.SCATTER),
                    new ChartTypeDescription(OfficeStrings.Label_Scatter, InsertType.SCATTER_LINE_STRAIGHT_MARKERS),
                    new ChartTypeDescription(OfficeStrings.Label_Scatter, InsertType.SCATTER_LINE_STRAIGHT),
                    new ChartTypeDescription(OfficeStrings.Label_Scatter, InsertType.SCATTER_LINE_SMOOTH_MARKERS),
                    new ChartTypeDescription(OfficeStrings.Label_Scatter, InsertType.SCATTER_LINE_SMOOTH),

                    new ChartTypeDescription(OfficeStrings.Label_Bubble, InsertType.BUBBLE),
                    new ChartTypeDescription(OfficeStrings.Label_Bubble, InsertType.BUBBLE_3D),
                    
                    new ChartTypeDescription(OfficeStrings.Label_Stock, InsertType.STOCK_HLC),
                    new ChartTypeDescription(OfficeStrings.Label_Stock, InsertType.STOCK_OHLC),
                    new ChartTypeDescription(OfficeStrings.Label_Stock, InsertType.STOCK_VHLC),
                    new ChartTypeDescription(OfficeStrings.Label_Stock, InsertType.STOCK_VOHLC),

                    new ChartTypeDescription(OfficeStrings.Label_Radar, InsertType.RADAR),
                    new ChartTypeDescription(OfficeStrings.Label_Radar, InsertType.RADAR_MARKER),
                    new ChartTypeDescription(OfficeStrings.Label_Radar, InsertType.RADAR_FILLED),

                    new ChartTypeDescription(OfficeStrings.Label_Surface, InsertType.SURFACE_CONTOUR),
                    new ChartTypeDescription(OfficeStrings.Label_Surface, InsertType.SURFACE_WIREFRAME_CONTOUR),
                    new ChartTypeDescription(OfficeStrings.Label_Surface, InsertType.SURFACE_WIREFRAME_3D),
                    new ChartTypeDescription(OfficeStrings.Label_Surface, InsertType.SURFACE_3D),

                    new ChartTypeDescription(OfficeStrings.Label_Misc, InsertType.TREEMAP),
                    new ChartTypeDescription(OfficeStrings.Label_Misc, InsertType.SUNBURST)
                };


            // Grouping is added to the default view, so every binding to ChartTypes without its
            // own view sees the same groups.
            var collectionView = CollectionViewSource.GetDefaultView(ChartTypes);
            collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

            // The field is already null at this point, so this assignment raises no
            // PropertyChanged.
            SelectedChartTypeItem = null;

            CollectionView = collectionView;

            GlobalControlEvents.ObjectSelected += GlobalControlEvents_ObjectSelected;
            GlobalControlEvents.ObjectRemoved += GlobalControlEvents_ObjectRemoved;
            GlobalControlEvents.SelectedChartTypeChanged += GlobalControlEvents_SelectedChartTypeChanged;
            GlobalControlEvents.ChartPreviewRequested += GlobalControlEvents_ChartPreviewRequested;
        }

        /// <summary>
        /// An argument value of -1 is treated as no selection and clears the entry; otherwise the
        /// entry follows the chart editor's selected chart type, or becomes null if no chart is
        /// selected or its type is not in the list.
        /// </summary>
        private void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
        {
            var chartEditor = -1 == args.Value ? null : ExcelUIChartEditor.Instance;

            if (chartEditor?.hasChartSelection() ?? false)
            {
                SelectedChartTypeItem = ChartTypes.FirstOrDefault(p => p.ChartType == chartEditor.getChartType());
            }
            else
            {
                SelectedChartTypeItem = null;
            }
        }

        /// <summary>
        /// Re-reads the type from the chart editor instead of trusting the sender, so the entry
        /// reflects the type actually in effect after a change.
        /// </summary>
        private void GlobalControlEvents_SelectedChartTypeChanged(object sender, EventArgs args)
        {
            var chartEditor = ExcelUIChartEditor.Instance;

            if (chartEditor?.hasChartSelection() ?? false)
            {
                SelectedChartTypeItem = ChartTypes.FirstOrDefault(p => p.ChartType == chartEditor.getChartType());
            }
            else
            {
                SelectedChartTypeItem = null;
            }
        }

        /// <summary>
        /// Previews inserting a new chart: drops all queued previews, cancels any open chart edit
        /// under the shape editor lock, then queues a task that cancels the library's current
        /// preview command and starts an insert preview reporting through the callback.
        /// </summary>
        private void PreviewInsertChart(InsertType type, ShapesSheetEditor she, IChartEditor ce)
        {
            ShapesPreviewManager.CancelAll();

            // The lock keeps the cancel from racing other shape editor changes; releasing it in
            // finally keeps the lock from staying held if the cancel throws.
            ShapesPreview.ShapeEditorChangeLock.Acquire();
            try
            {
                if (ce.isPerformingChanges())
                    ce.cancelChanges();
            }
            finally
            {
                ShapesPreview.ShapeEditorChangeLock.Release();
            }


            ChartPreviewTask task = new ChartPreviewTask((callback) =>
            {
                ExcelLib.CancelCurrentPreviewCommand();
                ExcelLib.PreviewInsertChart(type, new LibAsyncs.AsyncTaskCallbackBridge(callback));
            });

            ShapesPreviewManager.AddTask(500, task);
        }

        /// <summary>
        /// Previews a type change on the selected chart. Queued previews and the library's current
        /// preview command are stopped first. Then, under the lock, any open edit is cancelled,
        /// editing is ended and element selection is cleared. Without a shape selection the method
        /// returns here, after finally has released the lock.
        /// </summary>
        private void PreviewChangeChartType(InsertType type, ShapesSheetEditor she, IChartEditor ce)
        {
            ShapesPreviewManager.CancelAll();
            ExcelLib.CancelCurrentPreviewCommand();

            ShapesPreview.ShapeEditorChangeLock.Acquire();

            try
            {
                if (ce.isPerformingChanges())
                    ce.cancelChanges();

                GlobalControlEvents.OnShapeEditorCancelEditing(this, EventArgs.Empty);
                ce.clearElementSelection(); //draggin an item in element selector should deselect and hide the shape editing border without needing to click somehere in the sheets area

                if (!she.hasSelection())
                {
                    return;
                }
            }
            finally
            {
                ShapesPreview.ShapeEditorChangeLock.Release();
            }

            // The task opens a change only when none is running; it calls beginChanges even if the
            // type is refused, and posts a redraw to the dispatcher whether or not the type
            // changed.
            ShapesPreview.ChartPreviewTask task = new ShapesPreview.ChartPreviewTask((callback) =>
            {
                if (ce != null && !ce.isPerformingChanges())
                {
                    ce.beginChanges();
                    if (ce.canChangeChartType(type))
                    {
                        ce.changeChartType(type, callback);
                    }
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GlobalControlEvents.OnSelectedObjectNeedsRedraw(this, new IntEventArgs(-4));
                    }));
                }
            });

            ShapesPreviewManager.AddTask(500, task);
        }

        /// <summary>
        /// Only requests that carry a chart type are handled. Pending shape edits are applied
        /// first, then the preview changes the type when a chart is selected and inserts a new
        /// chart otherwise.
        /// </summary>
        private void GlobalControlEvents_ChartPreviewRequested(object sender, ChartPreviewEventArgs e)
        {
            if (e.ChartType != null)
            {
                ShapesSheetEditor she = new ExcelWorksheetDrawingEditor(ExcelLib.getSheetsShapesEditor(), false);
                IChartEditor ce = ExcelUIChartEditor.Instance;

                ShapesPreviewManager.CancelAll();
                ViewModelsFactory.SelectionViewModel.ExcelShapeEditor?.checkForAndApplyChanges();

                if (ce != null)
                {
                    if (ce.hasChartSelection())
                    {
                        PreviewChangeChartType((InsertType)e.ChartType, she, ce);
                    }
                    else
                    {
                        PreviewInsertChart((InsertType)e.ChartType, she, ce);
                    }
                }
            }
        }

        /// <summary>
        /// Any removal clears the selected entry, whichever object was removed.
        /// </summary>
        private void GlobalControlEvents_ObjectRemoved(object sender, IntEventArgs args)
        {
            SelectedChartTypeItem = null;
        }

        #region INotifyPropertyChanged

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
