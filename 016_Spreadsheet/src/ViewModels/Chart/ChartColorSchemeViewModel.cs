/*
 * Presents the chart editor's predefined color palettes as a selectable list, and applies or
 * previews them. UpdateColors runs from the constructor. It builds ColorScheme entries from the
 * editor's preview vector and selects the entry that matches the chart's current palette. Setting
 * SelectedChartColorScheme cancels pending editor changes, logs the action and applies the palette
 * through changeChart. A ChartPreviewRequested event that carries a color index cancels
 * in-progress edits under ShapeEditorChangeLock. It then queues a ChartPreviewTask that begins
 * editor changes, sets the palette with the task's callback and posts a redraw request to the
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using DocumentLibrary;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels.Preview;
using Spreadsheet.ViewModels.ShapesPreview;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartColorSchemeViewModel : ChartBaseViewModel
    {
        /// <summary>
        /// UpdateColors replaces this list with a new one rather than clearing it, and ColorSchemes
        /// returns that same reference.
        /// </summary>
        private List<ColorScheme> _colorSchemes;
        private ColorScheme _colorScheme;

        public List<ColorScheme> ColorSchemes
        {
            get { return _colorSchemes; }
        }

        public ColorScheme SelectedChartColorScheme
        {
            get { return _colorScheme; }
            set
            {
                // Null and unchanged values are not applied, but the notification below still
                // fires, so a binding that tried to clear the selection reads back the current
                // scheme.
                if (_colorScheme != value && null != value)
                {
                    _colorScheme = value;
                    // Pending changes, such as those begun by a preview task below, are cancelled
                    // first so the palette is applied to the committed chart rather than on top of
                    // a preview.
                    if (chartEditor()?.isPerformingChanges() == true)
                    {
                        chartEditor()?.cancelChanges();
                    }
                    ChartAnalytics.LogAction("ApplyColors", CurrentChartType);
                    // UpdateColors stores the palette value as a uint in Id, so casting it back
                    // gives the PredefinedColor to apply.
                    changeChart(() => chartEditor()?.setColors((PredefinedColor)_colorScheme.Id));
                }
                RaisePropertyChanged("SelectedChartColorScheme");
            }
        }

        public ChartColorSchemeViewModel(IChartEditor chartEditor, bool isExpanded = true)
            : base(chartEditor, isExpanded)
        {
            UpdateColors();
            GlobalControlEvents.ChartPreviewRequested += GlobalControlEvents_ChartPreviewRequested;
        }

        private void UpdateColors()
        {
            _colorSchemes = new List<ColorScheme>();


            PredefinedColorPreviewVector vect = chartEditor()?.getColorsPreview();
            // Without an editor the index falls back to -1; vect is then null as well, so the loop
            // does not run.
            int colorIndex = (int) (chartEditor()?.getPredefinedColor() ?? (PredefinedColor) (-1));
            for (int i = 0; vect != null && i < vect.Count; i++)
            {
                _colorSchemes.Add(new ColorScheme()
                {
                    Accent1 = vect[i]._colors[0].AsMediaColor(),
                    Accent2 = vect[i]._colors[1].AsMediaColor(),
                    Accent3 = vect[i]._colors[2].AsMediaColor(),
                    Accent4 = vect[i]._colors[3].AsMediaColor(),
                    Accent5 = vect[i]._colors[4].AsMediaColor(),
                    Accent6 = vect[i]._colors[5].AsMediaColor(),
                    Id = (uint)vect[i]._palette
                });
                // If no entry matches the current palette, _colorScheme keeps whatever value it
                // held before.
                if ((int)vect[i]._palette == colorIndex)
                    _colorScheme = _colorSchemes[_colorSchemes.Count - 1];
            }

            RaisePropertyChanged("ColorSchemes");
            RaisePropertyChanged("SelectedChartColorScheme");
        }

        internal void SetColorScheme(uint index)
        {
            try
            {
                // Find returns null when no scheme has this Id, and any exception also leaves the
                // selection null. Unlike the property setter, nothing is applied to the chart;
                // only the shown selection changes.
                _colorScheme = ColorSchemes.Find((ColorScheme scheme) => scheme.Id == index);


            }
            catch (Exception)
            {
                _colorScheme = null;
            }

            RaisePropertyChanged("SelectedChartColorScheme");
        }

        private void GlobalControlEvents_ChartPreviewRequested(object sender, ChartPreviewEventArgs e)
        {
            // Requests without a color index, or for the palette that is already selected, are
            // ignored.
            if (e.ColorIndex != null && SelectedChartColorScheme?.Id != e.ColorIndex)
            {
                var ce = chartEditor();
                if (ce != null)
                {
                    // The lock covers only the cancel, the end-editing event and the selection
                    // clear; finally releases it even if one of them throws.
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
                    // The task runs later. setColors receives the task's callback, and the redraw
                    // request is posted to the UI dispatcher instead of being raised inline.
                    var task = new ChartPreviewTask(callback =>
                    {
                        // This comparison is also false when there is no editor, so the task does
                        // nothing unless an editor exists and has no changes in progress.
                        if (chartEditor()?.isPerformingChanges() == false)
                        {
                            chartEditor()?.beginChanges();
                            ce?.setColors((PredefinedColor)e.ColorIndex.Value, callback);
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
