using DocumentLibrary;
using ExcelApp;
using ExcelLibInterop;
using QuareFen;
using MiraLor.Commands;
using MiraLor;
using OfficeSuite.Localization.Resources;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using Spreadsheet.Utils.ShapeUtils;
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
    /// <summary>
    /// View model behind the grouped chart-type picker: inserts a chart or changes the type of the
    /// selected chart, and turns preview requests into delayed preview tasks.
    /// </summary>
    public class ChartTypesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Built once by CommonInit; each entry pairs a group label with one InsertType, and the
        /// list order is the display order within each group.
        /// </summary>
        public ObservableCollection<ChartTypeDescription> ChartTypes { get; set; }

        ChartTypeDescription _selectedChartTypeItem = null;

        /// <summary>
        /// Default view of ChartTypes grouped by the "Group" property, so entries sharing a label
        /// appear under one header.
        /// </summary>
        public ICollectionView CollectionView { get; set; }

        /// <summary>
        /// Gates both insert commands; ApplyCommandOnSelectedChart is created without this check.
        /// </summary>
        private bool CanApplyChart(object p)
        {
            return !ViewModelsFactory.GraphicsViewModel.IsInvalidChartSelected;
        }

        /// <summary>
        /// Returns true only when the change was committed; on a failed commit any open change set
        /// is cancelled so the editor is not left mid-change.
        /// </summary>
        public bool ChangeChartType(InsertType chartType)
        {
            var chartEditor = ExcelUIChartEditor.Instance;
            if (chartEditor.hasChartSelection())
            {
                if (chartEditor.canChangeChartType(chartType))
                {
                    // beginChanges must come before changeChartType and be matched by
                    // commitChanges or cancelChanges.
                    chartEditor.beginChanges();
                    chartEditor.changeChartType(chartType);
                    if (!chartEditor.commitChanges())
                    {
                        if (chartEditor.isPerformingChanges())
                            chartEditor.cancelChanges();
                    }
                    else
                    {
                        ChartAnalytics.LogAction("ChangeChartType", chartType);
                        // Listeners, including this class, re-read the chart type from the editor
                        // after this event.
                        GlobalControlEvents.OnSelectedChartTypeChanged(this, EventArgs.Empty);
                        return true;
                    }
                }
                else
                {
                    // Shown only when the editor refuses the type; a failed commit shows nothing.
                    GaldeTix.Show(OfficeStrings.Err_ChangeChartType, QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName);
                }
            }

            return false;
        }

        /// <summary>
        /// With a chart selected this changes its type; otherwise it inserts a new chart, in a new
        /// sheet when in_new_sheet is true. Does nothing when no type is selected.
        /// </summary>
        private void DoInsertChartImpl(bool in_new_sheet)
        {
            if (SelectedChartTypeItem != null)
            {
                IChartEditor chartEditor = ExcelUIChartEditor.Instance;

                if (chartEditor.hasChartSelection())
                {
                    if (ChangeChartType(SelectedChartTypeItem.ChartType))
                        ViewModelsFactory.ChartDataOptionsViewModel.setSelectedChartTypeItem(SelectedChartTypeItem);
                    else
                        SelectedChartTypeItem = ChartTypes.FirstOrDefault(p => p.ChartType == chartEditor.getChartType());
                    // Redraws the selected object whether or not the change succeeded, so a
                    // refused preview does not stay on screen.
                    GlobalControlEvents.OnSelectedObjectNeedsRedraw(this, new IntEventArgs(-4));
                }
                else if (ExcelLib.CanInsertChart())
                {
                    // Set before inserting so the data options screen already knows the type when
                    // the new chart appears.
                    ViewModelsFactory.ChartDataOptionsViewModel.setSelectedChartTypeItem(SelectedChartTypeItem);

                    if (in_new_sheet)
                    {
                        // Captured in a local so the deferred call uses the item chosen now, even
                        // if SelectedChartTypeItem changes before it runs.
                        var type = SelectedChartTypeItem;
                        // Deferred to SystemIdle so the insert into a new sheet runs only after
                        // pending UI work has finished.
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
        /// A null or non-ChartTypeDescription parameter keeps the current selection instead of
        /// clearing it.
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

        [EditCommand(Name = "ApplyCommandOnSelectedChart", Factory = "ViewModelsFactory.EditCommandFactory()")]
        private void DoModifySelectedChart(object p)
        {
            var chart_type = p as ChartTypeDescription;

            if (chart_type != null)
            {
                SelectedChartTypeItem = chart_type;
            }

            // When a chart sheet is active, an insert goes into a new sheet rather than onto the
            // current one.
            DoInsertChartImpl(ExcelLib.IsChartSheetActive());
        }

        public ChartTypeDescription SelectedChartTypeItem
        {
            get { return _selectedChartTypeItem; }
            set
            {
                // Reference comparison; raises PropertyChanged only on a real change, so
                // reassigning the same item notifies no one.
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
            // Created lazily and cached, so bindings always get the same command instance.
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

        public void Initialize()
        {
            CommonInit();
        }

        /// <summary>
        /// Unhooks the handlers added in CommonInit; without it the static events would keep this
        /// instance alive.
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
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.eClusteredColumn),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.eStackedColumn),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.e100StackedColumn),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.e3DClusteredColumn),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.e3DStackedColumn),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.e3D100StackedColumn),
                    new ChartTypeDescription(OfficeStrings.Label_Column, InsertType.e3DColumn),

                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.eClusteredBar),
                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.eStackedBar),
                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.e100StackedBar),
                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.e3DClusteredBar),
                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.e3DStackedBar),
                    new ChartTypeDescription(OfficeStrings.Label_Bar, InsertType.e3D100StackedBar),

                    new ChartTypeDescription(OfficeStrings.Label_Line, InsertType.eLine),
                    new ChartTypeDescription(OfficeStrings.Label_Line, InsertType.eStackedLine),
                    new ChartTypeDescription(OfficeStrings.Label_Line, InsertType.e100StackedLine),
                    new ChartTypeDescription(OfficeStrings.Label_Line, InsertType.e3DLine),

                    new ChartTypeDescription(OfficeStrings.Label_LineWithMarkers, InsertType.eLineWithMarkers),
                    new ChartTypeDescription(OfficeStrings.Label_LineWithMarkers, InsertType.eStackedLineWithMarkers),
                    new ChartTypeDescription(OfficeStrings.Label_LineWithMarkers, InsertType.e100StackedLineWithMarkers),

                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.eClusteredArea),
                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.eStackedArea),
                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.e100StackedArea),
                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.e3DClusteredArea),
                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.e3DStackedArea),
                    new ChartTypeDescription(OfficeStrings.Label_Area, InsertType.e3D100StackedArea),

                    new ChartTypeDescription(OfficeStrings.Label_Pie, InsertType.ePie),
                    new ChartTypeDescription(OfficeStrings.Label_Pie, InsertType.ePie3D),
                    new ChartTypeDescription(OfficeStrings.Label_Pie, InsertType.eProportionalPie),
                    new ChartTypeDescription(OfficeStrings.Label_Pie, InsertType.eStackedPie),
                    new ChartTypeDescription(OfficeStrings.Label_Pie, InsertType.eDoughnut),

                    new ChartTypeDescription(OfficeStrings.Label_Scatter, InsertType.eScatter),
                    new ChartTypeDescription(OfficeStrings.Label_Scatter, InsertType.eScatterLines),
                    new ChartTypeDescription(OfficeStrings.Label_Scatter, InsertType.eScatterLinesNoMarkers),
                    new ChartTypeDescription(OfficeStrings.Label_Scatter, InsertType.eScatterSmoothed),
                    new ChartTypeDescription(OfficeStrings.Label_Scatter, InsertType.eScatterSmoothedNoMarkers),

                    new ChartTypeDescription(OfficeStrings.Label_Bubble, InsertType.eBubble),
                    new ChartTypeDescription(OfficeStrings.Label_Bubble, InsertType.eBubble3D),
                    
                    new ChartTypeDescription(OfficeStrings.Label_Stock, InsertType.eStockHILO),
                    new ChartTypeDescription(OfficeStrings.Label_Stock, InsertType.eStockOHLC),
                    new ChartTypeDescription(OfficeStrings.Label_Stock, InsertType.eStockVHLC),
                    new ChartTypeDescription(OfficeStrings.Label_Stock, InsertType.eStockVOHLC),

                    new ChartTypeDescription(OfficeStrings.Label_Radar, InsertType.eRadar),
                    new ChartTypeDescription(OfficeStrings.Label_Radar, InsertType.eRadarMarkers),
                    new ChartTypeDescription(OfficeStrings.Label_Radar, InsertType.eFilledRadar),

                    new ChartTypeDescription(OfficeStrings.Label_Surface, InsertType.eSurfaceContour),
                    new ChartTypeDescription(OfficeStrings.Label_Surface, InsertType.eSurfaceNoColor),
                    new ChartTypeDescription(OfficeStrings.Label_Surface, InsertType.eSurfaceWireframe3D),
                    new ChartTypeDescription(OfficeStrings.Label_Surface, InsertType.eSurface3DWireframe),

                    new ChartTypeDescription(OfficeStrings.Label_Misc, InsertType.eTreemap),
                    new ChartTypeDescription(OfficeStrings.Label_Misc, InsertType.eSunburst)
                };


            var collectionView = CollectionViewSource.GetDefaultView(ChartTypes);
            collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

            // Starts with nothing selected until an ObjectSelected or SelectedChartTypeChanged
            // event reports a chart.
            SelectedChartTypeItem = null;

            CollectionView = collectionView;

            GlobalControlEvents.ObjectSelected += GlobalControlEvents_ObjectSelected;
            GlobalControlEvents.ObjectRemoved += GlobalControlEvents_ObjectRemoved;
            GlobalControlEvents.SelectedChartTypeChanged += GlobalControlEvents_SelectedChartTypeChanged;
            GlobalControlEvents.ChartPreviewRequested += GlobalControlEvents_ChartPreviewRequested;
        }

        private void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
        {
            // An event value of -1 means no object, so the selection is cleared without asking the
            // editor.
            var chartEditor = -1 == args.Value ? null : ExcelUIChartEditor.Instance;

            if (chartEditor?.hasChartSelection() ?? false)
            {
                // FirstOrDefault yields null when the chart's type is not one of the listed
                // entries.
                SelectedChartTypeItem = ChartTypes.FirstOrDefault(p => p.ChartType == chartEditor.getChartType());
            }
            else
            {
                SelectedChartTypeItem = null;
            }
        }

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
        /// Discards earlier preview tasks and any open change set, then queues an insert preview
        /// that runs after a 500 ms delay, so quick hovering starts only the last one.
        /// </summary>
        private void PreviewInsertChart(ChartType type, ShapesSheetEditor she, IChartEditor ce)
        {
            ShapesPreviewManager.CancelAll();

            // The lock keeps the cancel from overlapping a preview task that is changing the shape
            // editor.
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
                // Cancels any preview still running in the library before starting the new one.
                ExcelLib.CancelCurrentPreviewCommand();
                ExcelLib.PreviewInsertChart(type, new LibAsyncs.AsyncTaskCallbackBridge(callback));
            });

            ShapesPreviewManager.AddTask(500, task);
        }

        /// <summary>
        /// Like PreviewInsertChart, but previews by changing the selected chart's type inside an
        /// open change set that is later cancelled, not committed.
        /// </summary>
        private void PreviewChangeChartType(ChartType type, ShapesSheetEditor she, IChartEditor ce)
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
                    // Nothing is selected to preview on; the finally block still releases the
                    // lock.
                    return;
                }
            }
            finally
            {
                ShapesPreview.ShapeEditorChangeLock.Release();
            }

            ShapesPreview.ChartPreviewTask task = new ShapesPreview.ChartPreviewTask((callback) =>
            {
                // Skipped if a change set is already open, so two previews never stack in one set.
                if (ce != null && !ce.isPerformingChanges())
                {
                    ce.beginChanges();
                    if (ce.canChangeChartType(type))
                    {
                        ce.changeChartType(type, callback);
                    }
                    // The redraw is sent back to the UI dispatcher because the task callback may
                    // run off the UI thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GlobalControlEvents.OnSelectedObjectNeedsRedraw(this, new IntEventArgs(-4));
                    }));
                }
            });

            ShapesPreviewManager.AddTask(500, task);
        }

        /// <summary>
        /// Colour-scheme previews arrive with ChartType null and are ignored here.
        /// </summary>
        private void GlobalControlEvents_ChartPreviewRequested(object sender, ChartPreviewEventArgs e)
        {
            if (e.ChartType != null)
            {
                ShapesSheetEditor she = new ExcelWorksheetDrawingEditor(ExcelLib.getSheetsShapesEditor(), false);
                IChartEditor ce = ExcelUIChartEditor.Instance;

                ShapesPreviewManager.CancelAll();
                // Applies pending shape-editor edits first so the preview starts from the current
                // state.
                ViewModelsFactory.SelectionViewModel.ExcelShapeEditor?.checkForAndApplyChanges();

                if (ce != null)
                {
                    if (ce.hasChartSelection())
                    {
                        PreviewChangeChartType((ChartType)e.ChartType, she, ce);
                    }
                    else
                    {
                        PreviewInsertChart((ChartType)e.ChartType, she, ce);
                    }
                }
            }
        }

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
