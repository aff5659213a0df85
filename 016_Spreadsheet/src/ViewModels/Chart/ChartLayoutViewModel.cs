/*
 * Lists the chart editor's predefined layouts as preview items, and applies or previews the chosen
 * one. GenerateItems runs in the constructor and in UpdateLayouts. It flags the existing items to
 * abort their previews, then builds one PredefinedChartLayoutItem for each layout index the editor
 * reports. Setting SelectedChartLayout cancels queued previews and pending editor changes, logs
 * the action and applies the layout through changeChart. ChartPreviewRequested events with a
 * layout index cancel edits under ShapeEditorChangeLock. They then queue a ChartPreviewTask that
 * begins editor changes, sets the layout with the task's callback and posts a redraw request.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using DocumentLibrary;
using QuareFen.Core.Contracts.Interfaces;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels.Preview;
using Spreadsheet.ViewModels.ShapesPreview;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartLayoutViewModel : ChartBaseViewModel
    {
        private PredefinedChartLayoutItem _chartLayout;
        /// <summary>
        /// Starts as an empty list; GenerateItems replaces it with a new list rather than clearing
        /// it.
        /// </summary>
        private List<PredefinedChartLayoutItem> _predefinedLayouts = new List<PredefinedChartLayoutItem>();
        private readonly IAppResourcesProvider _resourcesProvider;

        public ChartLayoutViewModel(IChartEditor chartEditor, IAppResourcesProvider resourcesProvider, bool isExpanded = true)
            : base(chartEditor, isExpanded)
        {
            _resourcesProvider = resourcesProvider;
            GenerateItems();
            GlobalControlEvents.ChartPreviewRequested += GlobalControlEvents_ChartPreviewRequested;
        }

        public void UpdateLayouts() 
        {
            GenerateItems();
        }

        public List<PredefinedChartLayoutItem> PredefinedChartLayouts
        {
            get { return _predefinedLayouts; }
            set
            {
                if (value != _predefinedLayouts)
                {
                    _predefinedLayouts = value;
                    RaisePropertyChanged("PredefinedChartLayouts");
                }
            }
        }

        public PredefinedChartLayoutItem SelectedChartLayout
        {
            get { return _chartLayout; }
            set
            {
                // Null is stored and clears the selection without touching the chart; notification
                // fires only when the value actually changes.
                if (_chartLayout != value)
                {
                    _chartLayout = value;
                    if (value != null)
                    {
                        // Queued previews are cancelled first so that none of them runs after the
                        // chosen layout has been applied.
                        ShapesPreviewManager.CancelAll();
                        if (chartEditor()?.isPerformingChanges() == true)
                        {
                            chartEditor()?.cancelChanges();
                        }
                        ChartAnalytics.LogAction("ApplyLayout", CurrentChartType);
                        changeChart(() => chartEditor()?.setLayout(value.Index));
                    }
                    RaisePropertyChanged("SelectedChartLayout");
                }
            }
        }

        private void GenerateItems()

        {
            if (_predefinedLayouts != null)

            {
                foreach (var item in _predefinedLayouts)

                {

                    // Items in the current list may still have previews queued; they are flagged
                    // before the list is rebuilt.
                    item.AbortPreview = true;

                }

            }

            uint? aux;

            // This is null when there is no editor; GetValueOrDefault(0) then treats it as zero
            // layouts.
            aux = chartEditor()?.getChartLayoutsCount();

            // With zero layouts the existing list stays in place, with its items already flagged
            // to abort, and the notification below still fires.
            if (aux.GetValueOrDefault(0) > 0)

            {

                _predefinedLayouts = new List<PredefinedChartLayoutItem>();

                // A count of 3 yields items with Index 0, 1 and 2; aux is known to be non-null
                // here because of the check above.
                for (uint i = 0; i < aux; ++i)

                {

                    PredefinedChartLayoutItem item = new PredefinedChartLayoutItem(chartEditor(), _resourcesProvider)

                    {

                        Index = i

                    };

                    _predefinedLayouts.Add(item);

                }

            }

            RaisePropertyChanged("PredefinedChartLayouts");

        }

        private void GlobalControlEvents_ChartPreviewRequested(object sender, ChartPreviewEventArgs e)
        {
            // Ignored when the request carries no layout index or names the layout that is already
            // selected.
            if (e.LayoutIndex != null && SelectedChartLayout?.Index != e.LayoutIndex)
            {
                // Earlier queued previews are cleared so that only the latest request remains.
                ShapesPreviewManager.CancelAll();
                var ce = chartEditor();
                if (ce != null)
                {
                    ShapeEditorChangeLock.Acquire();
                    try
                    {
                        if (chartEditor()?.isPerformingChanges() == true)
                        {
                            chartEditor()?.cancelChanges();
                        }
                        GlobalControlEvents.OnShapeEditorCancelEditing(this, EventArgs.Empty);
                        chartEditor()?.clearElementSelection();
                    }
                    finally
                    {
                        ShapeEditorChangeLock.Release();
                    }
                    // Runs later and is skipped if the editor is busy or gone by then. The idle
                    // check reads chartEditor() again, while setLayout uses ce, the editor
                    // captured when the request arrived.
                    var task = new ChartPreviewTask(callback =>
                    {
                        if (chartEditor()?.isPerformingChanges() == false)
                        {
                            chartEditor()?.beginChanges();
                            ce?.setLayout(e.LayoutIndex.Value, callback);
                            Application.Current.Dispatcher.BeginInvoke(() =>
                                GlobalControlEvents.OnSelectedObjectNeedsRedraw(this, new IntEventArgs((int)EventSources.SelectedObjectType.ChartEditor)));
                        }
                    });
                    new ShapesPreviewTask(task);
                    ShapesPreviewManager.AddTask(500, task);
                }
            }
        }
    }
}
