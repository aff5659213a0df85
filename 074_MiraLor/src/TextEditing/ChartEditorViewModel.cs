/*
 * Exposes chart formatting (axes, gridlines, title, legend, data labels, error bars, trendlines,
 * layouts, color schemes and styles) as bindable properties and ICommands for a WPF chart editing
 * surface. All reads go through the ChartEditor property, which yields the host model's chart
 * editor only while a chart is selected, so getters fall back to false or a sentinel value
 * otherwise. Edits made by the commands go through changeChart, which wraps them in the host
 * model's begin, change and commit cycle. Layout, color and style previews open an uncommitted
 * change session, and any real edit or CancelPreviews discards it. Cached sets of allowed
 * data-label positions and trendline types are cleared by UpdateOnChartElementSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DocumentLibrary;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Controls;
using MiraLor.Utils;
using QuareFen.Core.Contracts.Interfaces;

namespace TextEditing
{
    /// <summary>
    /// Keeps no chart state of its own beyond the preview flag, two caches and the last chosen
    /// layout, style and color scheme. The host ShapeEditorViewModel supplies the chart editor, the
    /// command factory, element selection and the change session.
    /// </summary>
    public class ChartEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Host model used for the chart editor, command creation, element selection and the
        /// BeginChanges/ChangeShape/CommitChanges cycle. It is assigned once in the constructor.
        /// </summary>
        readonly ShapeEditorViewModel mainModel;
        /// <summary>
        /// Passed to each layout preview item built in GenerateLayoutItems.
        /// </summary>
        readonly IAppResourcesProvider _resourcesProvider;

        /// <summary>
        /// showShapeSideBarAction is invoked by every "more options" command after it has prepared
        /// and selected the element to edit.
        /// </summary>
        public ChartEditorViewModel(ShapeEditorViewModel vm, IAppResourcesProvider resourcesProvider, Action showShapeSideBarAction)
        {
            mainModel = vm;
            _resourcesProvider = resourcesProvider;
            this.showShapeSideBarAction = showShapeSideBarAction;
        }

        /// <summary>
        /// Runs the command only when CanExecute accepts the parameter; otherwise nothing happens
        /// and nothing is thrown. The bound setters that call this still raise their change
        /// notification afterwards, so the view re-reads the real chart state whether or not the
        /// command ran.
        /// </summary>
        static void ExecuteIfAllowed(ICommand command, object parameter)
        {
            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }

        /// <summary>
        /// Horizontal offset for the external chart control, default 8. The change notification
        /// fires only when the value actually differs.
        /// </summary>
        double _chartExternalControlHOffset = 8;
        public double ChartExternalControlHOffset
        {
            get { return _chartExternalControlHOffset; }
            set
            {
                if (_chartExternalControlHOffset != value)
                {
                    _chartExternalControlHOffset = value;
                    RaisePropertyChanged("ChartExternalControlHOffset");
                }
            }
        }

        /// <summary>
        /// Placement of the external control, default Right, with the same change-only notification
        /// as the offset.
        /// </summary>
        PlacementMode _controlPosition = PlacementMode.Right;
        public PlacementMode ChartExternalControlPlacement
        {
            get { return _controlPosition; }
            set
            {
                if (value != _controlPosition)
                {
                    _controlPosition = value;
                    RaisePropertyChanged("ChartExternalControlPlacement");
                }
            }
        }

        #region Chart Element Toggles

        /// <summary>
        /// Target of ToggleChartAxesCommand. The parameter must be a boxed bool, since it is cast
        /// directly. True reveals every deleted axis and false hides every visible one. The three
        /// per-position deleted flags are then re-raised; DoToggleChartAxes already raises
        /// HasAnyAxes.
        /// </summary>
        [EditCommand(Factory = "mainModel.EditCommandFactory")]
        void ToggleChartAxes(object value)
        {
            DoToggleChartAxes((bool)value);
            RaisePropertyChanged("IsPrimaryHorizontalAxisDeleted");
            RaisePropertyChanged("IsPrimaryVerticalAxisDeleted");
            RaisePropertyChanged("IsPrimaryDepthAxisDeleted");
        }

        /// <summary>
        /// Adds a title built from a new SerieFormula when value is true, and removes the title
        /// otherwise. The parameter must be a boxed bool, and the analytics call reads ChartEditor
        /// directly, so a chart must be selected.
        /// </summary>
        [EditCommand(Factory = "mainModel.EditCommandFactory")]
        void ToggleChartTitle(object value)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("EditTitle", ChartEditor.getChartType());
            if ((bool)value)
                changeChart(() => ChartEditor.setTitle(new SerieFormula()));
            else
                changeChart(() => ChartEditor.removeTitle());
        }

        /// <summary>
        /// True adds data labels through the chart-wide addDataLabels call. False removes only the
        /// labels on the current selection, and only if it has any. DataLabelPosition is re-raised
        /// because it reads notSet once the selection has no labels.
        /// </summary>
        [EditCommand(Factory = "mainModel.EditCommandFactory")]
        void ToggleDataLabels(object value)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("EditDataLabels", ChartEditor.getChartType());
            if ((bool)value)
                changeChart(() => ChartEditor.addDataLabels());
            else
                RemoveSelectedDataLabels();

            RaisePropertyChanged("DataLabelPosition");
        }

        /// <summary>
        /// Toggles gridlines as a group. True enables the default gridline (see
        /// AddDefaultGridlines). False clears every major and minor gridline in a single commit.
        /// All six per-axis flags are re-raised because any of them may have changed.
        /// </summary>
        [EditCommand(Factory = "mainModel.EditCommandFactory")]
        void ToggleGridlines(object value)
        {
            if ((bool)value)
                AddDefaultGridlines();
            else
                RemoveAllGridlines();
            RaisePropertyChanged("HasPrimaryVerticalMajorGridlines");
            RaisePropertyChanged("HasPrimaryVerticalMinorGridlines");
            RaisePropertyChanged("HasPrimaryHorizontalMajorGridlines");
            RaisePropertyChanged("HasPrimaryHorizontalMinorGridlines");
            RaisePropertyChanged("HasPrimaryDepthMajorGridlines");
            RaisePropertyChanged("HasPrimaryDepthMinorGridlines");
        }

        /// <summary>
        /// Showing the legend places it on the right, moving an existing legend there. Hiding
        /// removes it. LegendPosition is re-raised because it reads LegendPositionCount whenever no
        /// legend exists.
        /// </summary>
        [EditCommand(Factory = "mainModel.EditCommandFactory")]
        void ToggleChartLegend(object value)
        {
            if ((bool)value)
                SetLegendPos(LegendPosition.right);
            else
                DoRemoveLegend();
            RaisePropertyChanged("LegendPosition");
        }

        /// <summary>
        /// Adds or removes error bars on the current selection through the editor. The parameter
        /// must be a boxed bool.
        /// </summary>
        [EditCommand(Factory = "mainModel.EditCommandFactory")]
        void ToggleErrorBars(object value)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("EditErrorBars", ChartEditor.getChartType());
            if ((bool)value)
            {
                changeChart(() => { ChartEditor?.addErrorBars(); });
                return;
            }
            changeChart(() => { ChartEditor?.removeErrorBars(); });

            RaisePropertyChanged("EnableErrorBarsMoreOption");
        }

        /// <summary>
        /// Adds or removes a trendline on the current selection. The parameter must be a boxed
        /// bool.
        /// </summary>
        [EditCommand(Factory = "mainModel.EditCommandFactory")]
        void ToggleTrendline(object value)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("EditTrendline", ChartEditor.getChartType());
            if ((bool)value)
            {
                changeChart(() => { ChartEditor?.addTrendline(); });
                return;
            }
            changeChart(() => { ChartEditor?.removeTrendline(); });

            RaisePropertyChanged("EnableTrendlineMoreOption");
            InvalidateTrendlineAllowedTypes();
        }


        #endregion

        #region Chart Axes

        /// <summary>
        /// Shows (true) or hides (false) the first primary horizontal axis, then re-raises its
        /// deleted flag and HasAnyAxes. The vertical and depth variants below differ only in the
        /// position passed.
        /// </summary>
        [EditCommand(Name = "TogglePrimaryHorizontalAxisCommand", Factory = "mainModel.EditCommandFactory")]
        void TogglePrimaryHorizontalAxis(bool show)
        {
            DoToggleChartAxis(EditorAxisInfo.Pos.HORIZONTAL, show);
            RaisePropertyChanged("IsPrimaryHorizontalAxisDeleted");
            RaisePropertyChanged("HasAnyAxes");
        }

        /// <summary>
        /// Same as the horizontal toggle, applied to the first primary vertical axis.
        /// </summary>
        [EditCommand(Name = "TogglePrimaryVerticalAxisCommand", Factory = "mainModel.EditCommandFactory")]
        void TogglePrimaryVerticalAxis(bool show)
        {
            DoToggleChartAxis(EditorAxisInfo.Pos.VERTICAL, show);
            RaisePropertyChanged("IsPrimaryVerticalAxisDeleted");
            RaisePropertyChanged("HasAnyAxes");
        }

        /// <summary>
        /// Same as the horizontal toggle, applied to the first primary depth axis.
        /// </summary>
        [EditCommand(Name = "TogglePrimaryDepthAxisCommand", Factory = "mainModel.EditCommandFactory")]
        void TogglePrimaryDepthAxis(bool show)
        {
            DoToggleChartAxis(EditorAxisInfo.Pos.DEPTH, show);
            RaisePropertyChanged("IsPrimaryDepthAxisDeleted");
            RaisePropertyChanged("HasAnyAxes");
        }


        /// <summary>
        /// True when the chart reports at least one axis, primary or secondary; false with no chart
        /// selected.
        /// </summary>
        public bool IsAxesSupported
        {
            get
            {
                return (ChartEditor?.getAxesCount() ?? 0) > 0;
            }
        }

        /// <summary>
        /// Reads true at the first axis index that is not deleted. For example, with three axes
        /// where only axis 2 is visible, the loop returns true at i = 2. The setter does nothing
        /// when the value already matches; otherwise it runs ToggleChartAxesCommand, which affects
        /// every axis.
        /// </summary>
        public bool HasAnyAxes
        {
            get
            {
                if (ChartEditor != null)
                {
                    uint axesCount = ChartEditor.getAxesCount();
                    for (uint i = 0; i < axesCount; i++)
                        if (!ChartEditor.axisDeleted(i))
                            return true;
                }
                return false;
            }

            set
            {
                if (value != HasAnyAxes)
                {
                    ExecuteIfAllowed(ToggleChartAxesCommand, value);
                    RaisePropertyChanged("HasAnyAxes");
                }
            }
        }

        /// <summary>
        /// Each *Deleted flag reports only the first non-secondary axis at that position and reads
        /// false when no such axis exists. Combine it with the matching *Supported flag to tell a
        /// hidden axis from a missing one.
        /// </summary>
        public bool IsPrimaryHorizontalAxisDeleted
        {
            get { return IsPrimaryAxisDeleted(EditorAxisInfo.Pos.HORIZONTAL); }
        }

        /// <summary>
        /// The *Supported flags test only that a primary axis exists at the position.
        /// </summary>
        public bool IsPrimaryHorizontalAxisSupported
        {
            get { return IsPrimaryAxisSuported(EditorAxisInfo.Pos.HORIZONTAL); }
        }

        public bool IsPrimaryVerticalAxisDeleted
        {
            get { return IsPrimaryAxisDeleted(EditorAxisInfo.Pos.VERTICAL); }
        }

        public bool IsPrimaryVerticalAxisSupported
        {
            get { return IsPrimaryAxisSuported(EditorAxisInfo.Pos.VERTICAL); }
        }

        public bool IsPrimaryDepthAxisDeleted
        {
            get { return IsPrimaryAxisDeleted(EditorAxisInfo.Pos.DEPTH); }
        }

        public bool IsPrimaryDepthAxisSupported
        {
            get { return IsPrimaryAxisSuported(EditorAxisInfo.Pos.DEPTH); }
        }

        /// <summary>
        /// Invoked by the "more options" commands after they select the element to edit.
        /// </summary>
        readonly Action showShapeSideBarAction;

        /// <summary>
        /// Makes sure an axis is visible and selected before the side bar opens.
        /// </summary>
        [EditCommand(Name = "ShowChartAxesMoreOptions", Factory = "mainModel.EditCommandFactory")]
        void OpenAxesMoreOptions()
        {
            AddDefaultAxesAndSelect();
            showShapeSideBarAction();
        }

        /// <summary>
        /// Selects the first axis that is not deleted. If every axis is deleted, it undeletes all
        /// of them in one change and selects axis 0. Returns true on both paths. For example, with
        /// axes 0 and 1 both deleted, both are restored and axis 0 is selected. With axis 0 deleted
        /// and axis 1 visible, axis 1 is selected and nothing changes.
        /// </summary>
        public bool AddDefaultAxesAndSelect()
        {
            MiraLor.Controls.ChartAnalytics.LogAction("EditAxis", ChartEditor.getChartType());
            uint axesCount = ChartEditor.getAxesCount();
            for (uint i = 0; i < axesCount; i++)
            {
                if (!ChartEditor.axisDeleted(i))
                {
                    SelectChartElement(new ChartElementId(ChartElementId.SelectedChartElement.Axis, i));
                    return true;
                }
            }
            changeChart(() =>
            {
                for (uint i = 0; i < axesCount; i++)
                    ChartEditor.setAxisDeleted(i, false);
            });
            SelectChartElement(new ChartElementId(ChartElementId.SelectedChartElement.Axis, 0));
            return true;
        }

        /// <summary>
        /// Finds the first primary axis at pos whose deleted flag equals isOn, meaning its state
        /// disagrees with the request, and flips it. With isOn = true, an axis with deleted = true
        /// matches and is set to deleted = false. If the axis is already in the requested state,
        /// nothing matches and false is returned with no change. The analytics action is logged
        /// either way.
        /// </summary>
        bool DoToggleChartAxis(EditorAxisInfo.Pos pos, bool isOn)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("EditAxis", ChartEditor.getChartType());
            var count = ChartEditor.getAxesCount();
            for (uint i = 0; i < count; i++)
            {
                var info = ChartEditor.getAxisInfo(i);
                if (info._pos == pos && !info._secondary && isOn == ChartEditor.axisDeleted(i))
                {
                    changeChart(() => ChartEditor.setAxisDeleted(i, !isOn));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the deleted flag of the first non-secondary axis at pos. Returns false when
        /// there is no chart selection or no such axis.
        /// </summary>
        bool IsPrimaryAxisDeleted(EditorAxisInfo.Pos pos)
        {
            if (ChartEditor != null)
            {
                var count = ChartEditor.getAxesCount();
                for (uint i = 0; i < count; i++)
                {
                    var info = ChartEditor.getAxisInfo(i);
                    if (info._pos == pos && !info._secondary)
                    {
                        return ChartEditor.axisDeleted(i);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when any non-secondary axis sits at pos. It does not look at the deleted flag, so a
        /// hidden axis still counts as supported.
        /// </summary>
        bool IsPrimaryAxisSuported(EditorAxisInfo.Pos pos)
        {
            if (ChartEditor != null)
            {
                var count = ChartEditor.getAxesCount();
                for (uint i = 0; i < count; i++)
                {
                    var info = ChartEditor.getAxisInfo(i);
                    if (info._pos == pos && !info._secondary)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies one deleted state to every axis, primary and secondary, inside a single change
        /// and commit. The per-axis check skips axes already in the target state. Even when none
        /// needs changing, changeChart still commits as long as a chart is selected.
        /// </summary>
        void DoToggleChartAxes(bool isOn)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("EditAxis", ChartEditor.getChartType());
            if (!isOn)
            {
                changeChart(() =>
                {
                    var count = ChartEditor.getAxesCount();
                    for (uint i = 0; i < count; i++)
                        if (!ChartEditor.axisDeleted(i))
                            ChartEditor.setAxisDeleted(i, true);
                });
            }
            else
            {
                changeChart(() =>
                {
                    var count = ChartEditor.getAxesCount();
                    for (uint i = 0; i < count; i++)
                        if (ChartEditor.axisDeleted(i))
                            ChartEditor.setAxisDeleted(i, false);
                });
            }
            RaisePropertyChanged("HasAnyAxes");
        }

        #endregion

        #region Chart Gridlines

        /// <summary>
        /// True when any axis has a major or minor gridline. The setter goes through
        /// ToggleGridlinesCommand, so turning it on adds the default gridline rather than restoring
        /// earlier ones.
        /// </summary>
        public bool HasAnyGridlines
        {
            get { return HasAnyGridlinesEnabled(); }
            set
            {
                if (value != HasAnyGridlines)
                {
                    ExecuteIfAllowed(ToggleGridlinesCommand, value);
                    RaisePropertyChanged("HasAnyGridlines");
                }
            }
        }

        /// <summary>
        /// Asks the editor, axis by axis, whether it supports gridlines and returns true at the
        /// first that does. This is the only check here that calls supportsGridlines.
        /// </summary>
        public bool IsAnyGridlinesSupported
        {
            get
            {
                if (ChartEditor != null)
                {
                    var count = ChartEditor.getAxesCount();
                    for (uint i = 0; i < count; i++)
                        if (ChartEditor.supportsGridlines(i))
                            return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Per-position gridline support goes through IsGridlinesSupported, which only checks that
        /// a primary axis exists at the position.
        /// </summary>
        public bool IsPrimaryVerticalGridlinesSupported
        {
            get { return IsGridlinesSupported(EditorAxisInfo.Pos.VERTICAL); }
        }

        /// <summary>
        /// Major and minor gridline flags read the first primary axis at the position, and read
        /// false when none exists.
        /// </summary>
        public bool HasPrimaryVerticalMajorGridlines
        {
            get { return HasMajorGridlines(EditorAxisInfo.Pos.VERTICAL, false); }
        }

        public bool HasPrimaryVerticalMinorGridlines
        {
            get { return HasMinorGridlines(EditorAxisInfo.Pos.VERTICAL, false); }
        }

        /// <summary>
        /// Each per-position gridline command flips one gridline kind on the first primary axis at
        /// that position, then re-raises that flag and HasAnyGridlines.
        /// </summary>
        [EditCommand(Name = "TogglePrimaryVerticalMajorGridlines", Factory = "mainModel.EditCommandFactory")]
        void ToggleVerticalMajorGridlines()
        {
            DoTogglePrimaryMajorGridlines(EditorAxisInfo.Pos.VERTICAL);
            RaisePropertyChanged("HasPrimaryVerticalMajorGridlines");
            RaisePropertyChanged("HasAnyGridlines");
        }

        [EditCommand(Name = "TogglePrimaryVerticalMinorGridlines", Factory = "mainModel.EditCommandFactory")]
        void ToggleVerticalMinorGridlines()
        {
            DoTogglePrimaryMinorGridlines(EditorAxisInfo.Pos.VERTICAL);
            RaisePropertyChanged("HasPrimaryVerticalMinorGridlines");
            RaisePropertyChanged("HasAnyGridlines");
        }


        public bool IsPrimaryHorizontalGridlinesSupported
        {
            get { return IsGridlinesSupported(EditorAxisInfo.Pos.HORIZONTAL); }
        }

        public bool HasPrimaryHorizontalMajorGridlines
        {
            get { return HasMajorGridlines(EditorAxisInfo.Pos.HORIZONTAL, false); }
        }

        [EditCommand(Name = "TogglePrimaryHorizontalMajorGridlines", Factory = "mainModel.EditCommandFactory")]
        void ToggleHorizontalMajorGridlines()
        {
            DoTogglePrimaryMajorGridlines(EditorAxisInfo.Pos.HORIZONTAL);
            RaisePropertyChanged("HasPrimaryHorizontalMajorGridlines");
            RaisePropertyChanged("HasAnyGridlines");
        }

        [EditCommand(Name = "TogglePrimaryHorizontalMinorGridlines", Factory = "mainModel.EditCommandFactory")]
        void ToggleHorizontalMinorGridlines()
        {
            DoTogglePrimaryMinorGridlines(EditorAxisInfo.Pos.HORIZONTAL);
            RaisePropertyChanged("HasPrimaryHorizontalMinorGridlines");
            RaisePropertyChanged("HasAnyGridlines");
        }

        public bool HasPrimaryHorizontalMinorGridlines
        {
            get { return HasMinorGridlines(EditorAxisInfo.Pos.HORIZONTAL, false); }
        }

        public bool IsDepthGridlinesSupported
        {
            get { return IsGridlinesSupported(EditorAxisInfo.Pos.DEPTH); }
        }

        public bool HasPrimaryDepthMajorGridlines
        {
            get { return HasMajorGridlines(EditorAxisInfo.Pos.DEPTH, false); }
        }

        public bool HasPrimaryDepthMinorGridlines
        {
            get { return HasMinorGridlines(EditorAxisInfo.Pos.DEPTH, false); }
        }

        [EditCommand(Name = "TogglePrimaryDepthMajorGridlines", Factory = "mainModel.EditCommandFactory")]
        void ToggleDepthMajorGridlines()
        {
            DoTogglePrimaryMajorGridlines(EditorAxisInfo.Pos.DEPTH);
            RaisePropertyChanged("HasPrimaryDepthMajorGridlines");
            RaisePropertyChanged("HasAnyGridlines");
        }

        [EditCommand(Name = "TogglePrimaryDepthMinorGridlines", Factory = "mainModel.EditCommandFactory")]
        void ToggleDepthMinorGridlines()
        {
            DoTogglePrimaryMinorGridlines(EditorAxisInfo.Pos.DEPTH);
            RaisePropertyChanged("HasPrimaryDepthMinorGridlines");
            RaisePropertyChanged("HasAnyGridlines");
        }

        /// <summary>
        /// Ensures a gridline exists and is selected before the side bar opens.
        /// </summary>
        [EditCommand(Name = "ShowChartGridlinesMoreOptions", Factory = "mainModel.EditCommandFactory")]
        void OpenGridlinesMoreOptions()
        {
            AddDefaultGridlinesAndSelect();
            showShapeSideBarAction();
        }


        /// <summary>
        /// Picks the gridline to edit in three tiers. First, scanning axes in index order, it
        /// selects the first existing gridline, preferring an axis's major gridline over its minor
        /// one. Failing that, it enables and selects the major gridline of the first VALUE axis,
        /// and failing that, the major gridline of axis 0. Returns false only when the chart has no
        /// axes. Example: if axis 0 has only a minor gridline and axis 1 has a major one, the minor
        /// gridline of axis 0 is selected, since axis 0 is visited first.
        /// </summary>
        public bool AddDefaultGridlinesAndSelect()
        {
            var axesCount = ChartEditor.getAxesCount();
            MiraLor.Controls.ChartAnalytics.LogAction("EditGridlines", ChartEditor.getChartType());
            for (uint i = 0; i < axesCount; i++)
            {
                if (ChartEditor.hasMajorGridlines(i))
                {
                    SelectChartElement(new ChartElementId(ChartElementId.SelectedChartElement.MajorGridline, i));
                    return true;
                }

                if (ChartEditor.hasMinorGridlines(i))
                {
                    SelectChartElement(new ChartElementId(ChartElementId.SelectedChartElement.MinorGridline, i));
                    return true;
                }
            }
            for (uint i = 0; i < axesCount; i++)
            {
                if (ChartEditor.getAxisInfo(i)._type == EditorAxisInfo.Type.VALUE)
                {
                    changeChart(() => ChartEditor.setMajorGridlines(i, true));
                    SelectChartElement(new ChartElementId(ChartElementId.SelectedChartElement.MajorGridline, i));
                    return true;
                }
            }
            if (axesCount > 0)
            {
                changeChart(() => ChartEditor.setMajorGridlines(0, true));
                SelectChartElement(new ChartElementId(ChartElementId.SelectedChartElement.MajorGridline, 0));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns off every major and minor gridline on every axis. Each removal runs changeChart
        /// with commit set to false, so the removals build up in one open change session. The final
        /// empty changeChart, run only if something was removed, commits them together. With two
        /// axes that each have a major gridline, that is two uncommitted calls followed by one
        /// commit.
        /// </summary>
        public void RemoveAllGridlines()
        {
            var axesCount = ChartEditor.getAxesCount();
            MiraLor.Controls.ChartAnalytics.LogAction("EditGridlines", ChartEditor.getChartType());
            bool hasGridlinesToRemove = false;
            for (uint i = 0; i < axesCount; i++)
            {
                if (ChartEditor.hasMajorGridlines(i))
                {
                    changeChart(() => ChartEditor.setMajorGridlines(i, false), false);
                    hasGridlinesToRemove = true;
                }
                if (ChartEditor.hasMinorGridlines(i))
                {
                    changeChart(() => ChartEditor.setMinorGridlines(i, false), false);
                    hasGridlinesToRemove = true;
                }
            }
            if(hasGridlinesToRemove)
                changeChart(() => {});
        }

        /// <summary>
        /// Enables the major gridline on the first axis whose type is VALUE and returns true.
        /// Without a value axis, it selects the major-gridline element of axis 0 when any axis
        /// exists and returns true. A chart with no axes gives false.
        /// </summary>
        public bool AddDefaultGridlines()
        {
            var axesCount = ChartEditor.getAxesCount();
            MiraLor.Controls.ChartAnalytics.LogAction("EditGridlines", ChartEditor.getChartType());
            for (uint i = 0; i < axesCount; i++)
            {
                if (ChartEditor.getAxisInfo(i)._type == EditorAxisInfo.Type.VALUE)
                {
                    changeChart(() => ChartEditor.setMajorGridlines(i, true));
                    return true;
                }
            }
            if (axesCount > 0)
            {
                SelectChartElement(new ChartElementId(ChartElementId.SelectedChartElement.MajorGridline, 0));
                return true;
            }
            return false;
        }

        /// <summary>
        /// True at the first axis with either a major or a minor gridline; false with no chart
        /// selection.
        /// </summary>
        bool HasAnyGridlinesEnabled()
        {
            if (ChartEditor != null)
            {
                var count = ChartEditor.getAxesCount();
                for (uint i = 0; i < count; i++)
                {
                    if (ChartEditor.hasMajorGridlines(i) || ChartEditor.hasMinorGridlines(i))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts a position as supported when a non-secondary axis sits there, the same test as
        /// IsPrimaryAxisSuported.
        /// </summary>
        bool IsGridlinesSupported(EditorAxisInfo.Pos pos)
        {
            if (ChartEditor != null)
            {
                var count = ChartEditor.getAxesCount();
                for (uint i = 0; i < count; i++)
                {
                    var info = ChartEditor.getAxisInfo(i);
                    if (info._pos == pos && !info._secondary)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the major-gridline flag of the first axis matching both pos and isSecondary; later
        /// matching axes are ignored. Every caller here passes false.
        /// </summary>
        bool HasMajorGridlines(EditorAxisInfo.Pos pos, bool isSecondary)
        {
            if (ChartEditor != null)
            {
                var count = ChartEditor.getAxesCount();
                for (uint i = 0; i < count; i++)
                {
                    var info = ChartEditor.getAxisInfo(i);
                    if (info._pos == pos && info._secondary == isSecondary)
                        return ChartEditor.hasMajorGridlines(i);
                }
            }
            return false;
        }

        /// <summary>
        /// Minor-gridline counterpart of HasMajorGridlines, with the same first-match rule.
        /// </summary>
        bool HasMinorGridlines(EditorAxisInfo.Pos pos, bool isSecondary)
        {
            if (ChartEditor != null)
            {
                var count = ChartEditor.getAxesCount();
                for (uint i = 0; i < count; i++)
                {
                    var info = ChartEditor.getAxisInfo(i);
                    if (info._pos == pos && info._secondary == isSecondary)
                        return ChartEditor.hasMinorGridlines(i);
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the current major flag of the first matching axis and writes its opposite in one
        /// committed change. Logging happens only when a matching axis is found. When no axis
        /// matches, nothing changes.
        /// </summary>
        void DoTogglePrimaryMajorGridlines(EditorAxisInfo.Pos pos, bool isSecondary = false)
        {
            if (ChartEditor != null)
            {
                var count = ChartEditor.getAxesCount();
                for (uint i = 0; i < count; i++)
                {
                    var info = ChartEditor.getAxisInfo(i);
                    if (info._pos == pos && info._secondary == isSecondary)
                    {
                        MiraLor.Controls.ChartAnalytics.LogAction("EditGridlines", ChartEditor.getChartType());
                        var enable = !ChartEditor.hasMajorGridlines(i);
                        changeChart(() => ChartEditor.setMajorGridlines(i, enable));
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Minor-gridline counterpart of DoTogglePrimaryMajorGridlines, with the same first-match
        /// rule.
        /// </summary>
        void DoTogglePrimaryMinorGridlines(EditorAxisInfo.Pos pos, bool isSecondary = false)
        {
            if (ChartEditor != null)
            {
                var count = ChartEditor.getAxesCount();
                for (uint i = 0; i < count; i++)
                {
                    var info = ChartEditor.getAxisInfo(i);
                    if (info._pos == pos && info._secondary == isSecondary)
                    {
                        MiraLor.Controls.ChartAnalytics.LogAction("EditGridlines", ChartEditor.getChartType());
                        var enable = !ChartEditor.hasMinorGridlines(i);
                        changeChart(() => ChartEditor.setMinorGridlines(i, enable));
                        return;
                    }
                }
            }
        }


        #endregion

        #region Title

        /// <summary>
        /// Reads false with no chart selected. The setter runs ToggleChartTitleCommand only when
        /// the value differs.
        /// </summary>
        public bool HasChartTitle
        {
            get
            {
                return ChartEditor?.hasTitle() ?? false;
            }
            set
            {
                if (value != HasChartTitle)
                {
                    ExecuteIfAllowed(ToggleChartTitleCommand, value);
                    RaisePropertyChanged(nameof(HasChartTitle));
                }
            }
        }

        /// <summary>
        /// Removes the title only when one exists, so repeated use creates no extra change. It
        /// calls ToggleChartTitle directly rather than through its command.
        /// </summary>
        [EditCommand(Name = "SetChartTitleNone", Factory = "mainModel.EditCommandFactory")]
        void RemoveChartTitle()
        {
            if (HasChartTitle)
            {
                ToggleChartTitle(false);
                RaisePropertyChanged("HasChartTitle");
            }
        }

        /// <summary>
        /// Adds a title only when none exists, through the same direct ToggleChartTitle call.
        /// </summary>
        [EditCommand(Name = "SetChartTitleAbove", Factory = "mainModel.EditCommandFactory")]
        void AddChartTitleAbove()
        {
            if (!HasChartTitle)
            {
                ToggleChartTitle(true);
                RaisePropertyChanged("HasChartTitle");
            }
        }

        /// <summary>
        /// Creates a title if needed, then selects the title element and opens the side bar, so the
        /// side bar always has a title to edit.
        /// </summary>
        [EditCommand(Name = "ShowChartTitleMoreOptions", Factory = "mainModel.EditCommandFactory")]
        void OpenTitleMoreOptions()
        {
            if (!HasChartTitle)
            {
                ToggleChartTitle(true);
                RaisePropertyChanged("HasChartTitle");
            }            
            SelectChartElement(new ChartElementId(ChartElementId.SelectedChartElement.Title));
            showShapeSideBarAction();
        }



        #endregion

        #region Legend

        /// <summary>
        /// Legend existence as reported by the editor. The setter goes through
        /// ToggleChartLegendCommand, and only when the value differs.
        /// </summary>
        public bool HasChartLegend
        {
            get
            {
                return ChartEditor?.hasLegend() ?? false;
            }
            set
            {
                if (value != HasChartLegend)
                {
                    ExecuteIfAllowed(ToggleChartLegendCommand, value);
                    RaisePropertyChanged(nameof(HasChartLegend));
                }
            }
        }

        /// <summary>
        /// Returns the editor's legend position cast to LegendPosition, or LegendPositionCount when
        /// there is no legend. That value matches no real position, so while the legend is absent
        /// SetLegendPosition treats any choice as a change, which adds the legend.
        /// </summary>
        public LegendPosition LegendPosition
        {
            get
            {
                return HasChartLegend ? (LegendPosition)ChartEditor.getLegendPosition() : LegendPosition.LegendPositionCount;
            }
        }

        /// <summary>
        /// Removes the legend only if one exists, then re-raises both legend properties.
        /// </summary>
        [EditCommand(Name = "RemoveLegend", Factory = "mainModel.EditCommandFactory")]
        void RemoveLegendIfPresent()
        {
            if (HasChartLegend)
            {
                DoRemoveLegend();
                RaisePropertyChanged(nameof(HasChartLegend));
                RaisePropertyChanged(nameof(LegendPosition));
            }
        }

        /// <summary>
        /// Skips the call when the legend already sits at val. Otherwise it adds or moves the
        /// legend through SetLegendPos.
        /// </summary>
        [EditCommand(Name = "SetLegendPositionCommand", Factory = "mainModel.EditCommandFactory")]
        void SetLegendPosition(LegendPosition val)
        {
            if (val != this.LegendPosition)
            {
                SetLegendPos(val);
                RaisePropertyChanged(nameof(HasChartLegend));
                RaisePropertyChanged(nameof(LegendPosition));
            }
        }


        /// <summary>
        /// Logs, then removes the legend in one committed change.
        /// </summary>
        void DoRemoveLegend()
        {
            MiraLor.Controls.ChartAnalytics.LogAction("EditLegend", ChartEditor.getChartType());
            changeChart(() => ChartEditor.removeLegend());
        }

        /// <summary>
        /// Calls addLegend when no legend exists and setLegendPosition otherwise. The check runs
        /// before changeChart starts the change.
        /// </summary>
        void SetLegendPos(LegendPosition pos)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("EditLegend", ChartEditor.getChartType());
            if (!HasChartLegend)
                changeChart(() => ChartEditor.addLegend(pos));
            else
                changeChart(() => ChartEditor.setLegendPosition(pos));
        }

        /// <summary>
        /// Guarantees a legend, placed on the right, before selecting it and opening the side bar.
        /// </summary>
        [EditCommand(Name = "ShowChartLegendMoreOptions", Factory = "mainModel.EditCommandFactory")]
        void OpenLegendMoreOptions()
        {
            if (!ChartEditor.hasLegend())
                SetLegendPos(LegendPosition.right);
            SelectChartElement(new ChartElementId(ChartElementId.SelectedChartElement.Legend));
            showShapeSideBarAction();
        }
        #endregion

        #region Data Labels

        /// <summary>
        /// Set of positions the editor allows for the current selection, filled on first use. Null
        /// means it is rebuilt on the next IsDataLabelPositionAllowed call.
        /// </summary>
        private HashSet<DataLabelPosition> _allowedDataLabelsPositions;
        /// <summary>
        /// Clears the cached positions and re-raises every data-label property, so the bindings
        /// query the editor again and the cache is rebuilt on the first read.
        /// </summary>
        void InvalidateDataLabelProperties()
        {
            _allowedDataLabelsPositions = null;

            RaisePropertyChanged(nameof(IsDataLabelsSupported));
            RaisePropertyChanged(nameof(SelectionHasDataLabels));
            RaisePropertyChanged(nameof(DataLabelPosition));

            RaisePropertyChanged(nameof(IsDataLabelCenterPositionAllowed));
            RaisePropertyChanged(nameof(IsDataLabelLeftPositionAllowed));
            RaisePropertyChanged(nameof(IsDataLabelBelowPositionAllowed));
            RaisePropertyChanged(nameof(IsDataLabelRightPositionAllowed));
            RaisePropertyChanged(nameof(IsDataLabelAbovePositionAllowed));
            RaisePropertyChanged(nameof(IsDataLabelInsidePositionAllowed));
            RaisePropertyChanged(nameof(IsDataLabelBasePositionAllowed));
            RaisePropertyChanged(nameof(IsDataLabelBasePositionAllowed));
            RaisePropertyChanged(nameof(IsDataLabelOutEndPositionAllowed));
            RaisePropertyChanged(nameof(IsDataLabelBestPositionAllowed));
            RaisePropertyChanged(nameof(IsDataLabelShowPositionAllowed));
        }

        /// <summary>
        /// Chart-level data label support; false without a chart selection.
        /// </summary>
        public bool IsDataLabelsSupported
        {
            get { return ChartEditor?.supportsDataLabels() ?? false; }
        }

        /// <summary>
        /// Whether the current selection carries data labels. The setter goes through
        /// ToggleDataLabelsCommand, so setting false removes only the selection's labels.
        /// </summary>
        public bool SelectionHasDataLabels
        {
            get { return ChartEditor?.selectionHasDataLabels() ?? false; }
            set
            {
                if (value != SelectionHasDataLabels)
                {
                    ExecuteIfAllowed(ToggleDataLabelsCommand, value);
                    RaisePropertyChanged(nameof(SelectionHasDataLabels));
                }
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the selection has no labels.
        /// </summary>
        bool RemoveSelectedDataLabels()
        {
            if (ChartEditor.selectionHasDataLabels())
            {
                MiraLor.Controls.ChartAnalytics.LogAction("EditDataLabels", ChartEditor.getChartType());
                changeChart(() => ChartEditor.removeSelectedDataLabels());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each Is*PositionAllowed flag tests one DataLabelPosition against the cached allowed set.
        /// </summary>
        public bool IsDataLabelCenterPositionAllowed
        {
            get { return IsDataLabelPositionAllowed(DataLabelPosition.ctr); }
        }
        public bool IsDataLabelLeftPositionAllowed
        {
            get { return IsDataLabelPositionAllowed(DataLabelPosition.l); }
        }
        public bool IsDataLabelRightPositionAllowed
        {
            get { return IsDataLabelPositionAllowed(DataLabelPosition.r); }
        }
        public bool IsDataLabelAbovePositionAllowed
        {
            get { return IsDataLabelPositionAllowed(DataLabelPosition.t); }
        }
        public bool IsDataLabelBelowPositionAllowed
        {
            get { return IsDataLabelPositionAllowed(DataLabelPosition.b); }
        }
        public bool IsDataLabelInsidePositionAllowed
        {
            get { return IsDataLabelPositionAllowed(DataLabelPosition.inEnd); }
        }
        public bool IsDataLabelBasePositionAllowed
        {
            get { return IsDataLabelPositionAllowed(DataLabelPosition.inBase); }
        }
        public bool IsDataLabelOutEndPositionAllowed
        {
            get { return IsDataLabelPositionAllowed(DataLabelPosition.outEnd); }
        }
        public bool IsDataLabelBestPositionAllowed
        {
            get { return IsDataLabelPositionAllowed(DataLabelPosition.bestFit); }
        }
        public bool IsDataLabelShowPositionAllowed
        {
            get{ return IsDataLabelPositionAllowed(DataLabelPosition.notSet); }
        }


        /// <summary>
        /// Builds the allowed-position set from the editor on first use after an invalidation, then
        /// answers from the cache. With no chart selected it returns false and leaves the cache
        /// alone. Only InvalidateDataLabelProperties clears the cache, so the set reflects the
        /// selection at the time it was built.
        /// </summary>
        bool IsDataLabelPositionAllowed(DataLabelPosition pos)
        {
            if (ChartEditor != null)
            {
                if (_allowedDataLabelsPositions == null)
                {
                    var allowedPositions = new HashSet<DataLabelPosition>();
                    foreach (var v in ChartEditor.getAllowedDataLabelPositions())
                        allowedPositions.Add(v);
                    _allowedDataLabelsPositions = allowedPositions;
                }
                return _allowedDataLabelsPositions.Contains(pos);
            }
            return false;
        }

        /// <summary>
        /// notSet also stands for "no labels" when the selection has none.
        /// </summary>
        public DataLabelPosition DataLabelPosition
        {
            get { return ChartEditor?.selectionHasDataLabels() == true ? ChartEditor.getDataLabelPosition() : DataLabelPosition.notSet; }
        }

        /// <summary>
        /// Runs when the position differs or the selection has no labels, so choosing notSet on an
        /// unlabeled selection still adds labels. Choosing the current position on a labeled
        /// selection does nothing.
        /// </summary>
        [EditCommand(Name = "SetDataLabelPositionCommand", Factory = "mainModel.EditCommandFactory")]
        void ApplyDataLabelPosition(DataLabelPosition pos)
        {
            if (DataLabelPosition != pos || !SelectionHasDataLabels)
            {
                DoSetDataLabelPosition(pos);
                RaisePropertyChanged("DataLabelPosition");
                RaisePropertyChanged("SelectionHasDataLabels");
            }
        }

        /// <summary>
        /// Sets the position on existing labels, or adds labels at that position when the selection
        /// has none.
        /// </summary>
        void DoSetDataLabelPosition(DataLabelPosition pos)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("EditDataLabels", ChartEditor.getChartType());
            if (ChartEditor.selectionHasDataLabels())
                changeChart(() => ChartEditor.setDataLabelPosition(pos));
            else
                changeChart(() => ChartEditor.addDataLabels(pos));
        }

        /// <summary>
        /// Reads the selection id before any labels are added and uses it to choose the element to
        /// select. A data point maps to its own label, with the same index and secondary index. A
        /// series maps to that series' labels. Anything else maps to series labels with no index.
        /// </summary>
        [EditCommand(Name = "ShowChartDataLabelsMoreOptions", Factory = "mainModel.EditCommandFactory")]
        void OpenDataLabelsMoreOptions()
        {
            var selId = ChartEditor.getSelectedChartElementId();
            if (!ChartEditor.selectionHasDataLabels())
                changeChart(() => ChartEditor.addDataLabels());
            if (selId.getType() == ChartElementId.SelectedChartElement.DataPoint)
            {
                var elId = new ChartElementId(ChartElementId.SelectedChartElement.DataLabel, selId.getIndex(), selId.getSecondaryIndex());
                SelectChartElement(elId);
            }
            else if (selId.getType() == ChartElementId.SelectedChartElement.Serie)
            {
                var serieId = new ChartElementId(ChartElementId.SelectedChartElement.SerieDataLabels, selId.getIndex());
                SelectChartElement(serieId);
            }
            else
            {
                var serieId = new ChartElementId(ChartElementId.SelectedChartElement.SerieDataLabels);//force it to give the options for all the series
                SelectChartElement(serieId);
            }
            showShapeSideBarAction();
        }

        #endregion

        #region Error Bars

        /// <summary>
        /// True when the selection is a series, a data point or a data point marker; these three
        /// kinds are treated here as identifying a series.
        /// </summary>
        bool ChartElementDefinesSerie()
        {
            var sid = ChartEditor.getSelectedChartElementId().getType();
            if (sid == ChartElementId.SelectedChartElement.Serie
                || sid == ChartElementId.SelectedChartElement.DataPoint
                || sid == ChartElementId.SelectedChartElement.DataPointMarker)
                return true;
            return false;
        }

        /// <summary>
        /// Chart-level error bar support, used to show or hide the options; false without a chart.
        /// </summary>
        public bool ShowErrorBarsOptions
        {
            get
            {
                return ChartEditor?.chartSupportsErrorBars() == true;
            }
        }

        /// <summary>
        /// Whether the current selection can take error bars; false without a chart.
        /// </summary>
        public bool EnableErrorBarsOptions
        {
            get
            {
                return ChartEditor?.selectionSupportsErrorBars() == true;
            }
        }

        /// <summary>
        /// The setter runs ToggleErrorBarsCommand only when the requested value differs.
        /// </summary>
        public bool HasErrorBars
        {
            get { return ChartEditor?.selectionHasErrorBars() == true; }

            set
            {
                if (value != HasErrorBars)
                {
                    ExecuteIfAllowed(ToggleErrorBarsCommand, value);
                    RaisePropertyChanged("HasErrorBars");
                }
            }
        }

        /// <summary>
        /// Sets the value type and, for any type other than stdErr and cust, resets the amount to
        /// the editor's default for that type. Both steps share one change and commit. stdErr and
        /// cust keep whatever value the editor holds.
        /// </summary>
        void ChangeErrorBarsType(ErrorBarValueType type)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("EditErrorBars", ChartEditor.getChartType());
            changeChart(() =>
            {
                ChartEditor.setErrorBarsValueType(type);
                if (type != ErrorBarValueType.stdErr && type != ErrorBarValueType.cust)
                    ChartEditor.setErrorBarsValue(ChartEditor.getDefaultErrorBarsValueForType(type));
            });
        }


        /// <summary>
        /// Changes the type of existing error bars, or adds new ones of that type when the
        /// selection has none.
        /// </summary>
        [EditCommand(Name = "SetErrorBarTypeCommand", Factory = "mainModel.EditCommandFactory")]
        void ApplyErrorBarType(ErrorBarValueType type)
        {
            if (HasErrorBars)
            {
                ChangeErrorBarsType(type);
            }
            else
            {
                MiraLor.Controls.ChartAnalytics.LogAction("EditErrorBars", ChartEditor.getChartType());
                changeChart(() => ChartEditor?.addErrorBars(type));
                RaisePropertyChanged("HasErrorBars");
            }
        }

        /// <summary>
        /// Enabled when the selection identifies a series or is already an error bar element.
        /// </summary>
        public bool EnableErrorBarsMoreOption
        {
            get { return ChartElementDefinesSerie() || ChartEditor.getSelectedChartElementId().getType() == ChartElementId.SelectedChartElement.ErrorBars; }
        }

        /// <summary>
        /// Returns at once, without opening the side bar, when no chart is selected. For a
        /// selection that identifies a series, it adds error bars if they are missing and selects
        /// the ErrorBars element for that series with secondary index 0. The series index is read
        /// before the change. Any other selection just opens the side bar.
        /// </summary>
        [EditCommand(Name = "ShowErrorBarsMoreOptions", Factory = "mainModel.EditCommandFactory")]
        void OpenErrorBarsMoreOptions()
        {
            if (ChartEditor == null)
                return;
            var serieId = ChartEditor.getSelectedChartElementId().getIndex();
            if (ChartElementDefinesSerie())
            {
                if (!ChartEditor.selectionHasErrorBars())
                {
                    MiraLor.Controls.ChartAnalytics.LogAction("EditErrorBars", ChartEditor.getChartType());
                    changeChart(() => ChartEditor.addErrorBars());
                    RaisePropertyChanged("HasErrorBars");
                }
                SelectChartElement(new ChartElementId(ChartElementId.SelectedChartElement.ErrorBars, serieId, 0));
            }
            showShapeSideBarAction();
        }


        #endregion

        #region Trendline

        /// <summary>
        /// Chart-level trendline support, used to show or hide the options.
        /// </summary>
        public bool ShowTrendlineOptions
        {
            get
            {
                return ChartEditor.chartSupportsTrendlines();
            }
        }


        /// <summary>
        /// Enabled when the selection supports trendlines or already has one.
        /// isTrendlineTypeAllowed checks this first.
        /// </summary>
        public bool EnableTrendlineOptions
        {
            get
            {
                return ChartEditor?.selectionSupportsTrendlines() == true || HasTrendline;
            }
        }

        /// <summary>
        /// The setter runs ToggleTrendlineCommand only when the requested value differs.
        /// </summary>
        public bool HasTrendline
        {
            get { return ChartEditor?.selectionHasTrendlines() == true; }

            set
            {
                if (value != HasTrendline)
                {
                    ExecuteIfAllowed(ToggleTrendlineCommand, value);
                    RaisePropertyChanged("HasTrendline");
                }
            }
        }

        /// <summary>
        /// With a trendline selected, changes its type. With a selection that identifies a series,
        /// adds a new trendline of that type. Any other selection is left unchanged.
        /// </summary>
        [EditCommand(Name = "SetTrendlineTypeCommand", Factory = "mainModel.EditCommandFactory")]
        void ApplyTrendlineType(TrendlineType type)
        {
            if(ChartEditor.getSelectedChartElementId().getType() == ChartElementId.SelectedChartElement.Trendline)
            {
                MiraLor.Controls.ChartAnalytics.LogAction("EditTrendline", ChartEditor.getChartType());
                changeChart(() => ChartEditor?.setTrendlineType(type));
            }
            else if (ChartElementDefinesSerie())
            {
                MiraLor.Controls.ChartAnalytics.LogAction("EditTrendline", ChartEditor.getChartType());
                changeChart(() => ChartEditor?.addTrendline(type));
                RaisePropertyChanged("HasTrendline");
            }
        }

        /// <summary>
        /// Enabled when the selection identifies a series or is already a trendline.
        /// </summary>
        public bool EnableTrendlineMoreOption
        {
            get { return ChartElementDefinesSerie() || ChartEditor.getSelectedChartElementId().getType() == ChartElementId.SelectedChartElement.Trendline; }
        }


        /// <summary>
        /// With a selection that identifies a series, adds a trendline and selects the element id
        /// that addTrendline returns. id is assigned inside the change action, so it stays null if
        /// that action did not run. The side bar opens whenever a chart is selected.
        /// </summary>
        [EditCommand(Name = "ShowTrendlineMoreOptions", Factory = "mainModel.EditCommandFactory")]
        void OpenTrendlineMoreOptions()
        {
            if (ChartEditor == null)
                return;
            var serieId = ChartEditor.getSelectedChartElementId().getIndex();
            var trendlineId = ChartEditor.getSelectedChartElementId().getSecondaryIndex();

            //if the option was called while a serie was selected, then add a new trendline to this selection
            if (ChartElementDefinesSerie()) 
            {
                MiraLor.Controls.ChartAnalytics.LogAction("EditTrendline", ChartEditor.getChartType());
                ChartElementId id = null;
                changeChart(() => id = ChartEditor.addTrendline());
                RaisePropertyChanged("HasTrendline");
                SelectChartElement(id);
            }
            showShapeSideBarAction();
        }

        /// <summary>
        /// Set of trendline types possible for the selected data, filled on first use. Null forces
        /// a rebuild.
        /// </summary>
        private HashSet<TrendlineType> _allowedTrendlineTypes;

        /// <summary>
        /// Returns false whenever trendline options are disabled, before the cache is read or
        /// built. Otherwise it fills the cache from the editor on first use and tests whether the
        /// type is in it.
        /// </summary>
        bool isTrendlineTypeAllowed(TrendlineType type)
        {

            if (!EnableTrendlineOptions)
                return false;

            if (ChartEditor != null)
            {
                if (_allowedTrendlineTypes == null)
                {
                    var allowedTypes = new HashSet<TrendlineType>();
                    foreach (var v in ChartEditor.getPossibleTrendlineTypesForData())
                        allowedTypes.Add(v);
                    _allowedTrendlineTypes = allowedTypes;
                }
                return _allowedTrendlineTypes.Contains(type);
            }
            return false;
        }

        /// <summary>
        /// Each Trendline*Enabled flag checks one trendline type.
        /// </summary>
        public bool TrendlineLinearEnabled
        {
            get { return isTrendlineTypeAllowed(TrendlineType.linear); }
        }
        public bool TrendlinePolynomialEnabled
        {
            get { return isTrendlineTypeAllowed(TrendlineType.poly); }
        }
        public bool TrendlineExponentialEnabled
        {
            get { return isTrendlineTypeAllowed(TrendlineType.exp); }
        }
        public bool TrendlinePowerEnabled
        {
            get { return isTrendlineTypeAllowed(TrendlineType.power); }
        }
        public bool TrendlineLogarithmicEnabled
        {
            get { return isTrendlineTypeAllowed(TrendlineType.log); }
        }
        public bool TrendlineMovingAvgEnabled
        {
            get { return isTrendlineTypeAllowed(TrendlineType.movingAvg); }
        }

        /// <summary>
        /// Clears the cache and re-raises EnableTrendlineOptions and every per-type flag.
        /// </summary>
        void InvalidateTrendlineAllowedTypes()
        {
            _allowedTrendlineTypes = null;

            RaisePropertyChanged("EnableTrendlineOptions");
            RaisePropertyChanged("TrendlineLinearEnabled");
            RaisePropertyChanged("TrendlinePolynomialEnabled");
            RaisePropertyChanged("TrendlineExponentialEnabled");
            RaisePropertyChanged("TrendlinePowerEnabled");
            RaisePropertyChanged("TrendlineLogarithmicEnabled");
            RaisePropertyChanged("TrendlineMovingAvgEnabled");
        }

        #endregion

        #region Layouts and Styles

        /// <summary>
        /// Rebuilds the layout item list from the editor.
        /// </summary>
        public void UpdateLayouts()
        {
            GenerateLayoutItems();
        }

        /// <summary>
        /// Starts empty, and an empty list makes the getter generate items on the first read.
        /// </summary>
        List<PredefinedChartLayoutItem> _predefinedChartLayouts = new List<PredefinedChartLayoutItem>();

        /// <summary>
        /// Generates layouts on demand whenever the list is empty. If the chart reports no layouts,
        /// the list stays empty and every read tries again.
        /// </summary>
        public List<PredefinedChartLayoutItem> PredefinedChartLayouts
        {
            get
            {
                if (_predefinedChartLayouts.Count == 0)
                    UpdateLayouts();
                return _predefinedChartLayouts;
            }
            set
            {
                if (value != _predefinedChartLayouts)
                {
                    _predefinedChartLayouts = value;
                    RaisePropertyChanged("PredefinedChartLayouts");
                }
            }
        }

        PredefinedChartLayoutItem _selectedChartLayout;
        /// <summary>
        /// The setter does not store the value itself. It runs ApplyChartLayoutCommand, whose
        /// handler assigns the field, so a command that cannot execute leaves the selection as it
        /// was. Null is never applied. Whenever the value differed, the style list is rebuilt
        /// afterwards.
        /// </summary>
        public PredefinedChartLayoutItem SelectedChartLayout
        {
            get { return _selectedChartLayout; }
            set
            {
                if (_selectedChartLayout != value)
                {
                    if (value != null)
                        ExecuteIfAllowed(ApplyChartLayoutCommand, value);
                    RaisePropertyChanged("SelectedChartLayout");
                    UpdateStylesList();
                }
            }
        }

        /// <summary>
        /// Tells every existing item to abort its preview before the list is replaced. With no
        /// chart it stops there and keeps the old items. With zero layouts it also keeps the old
        /// list; only a positive count creates new items, one per index from 0 to count - 1.
        /// </summary>
        void GenerateLayoutItems()
        {
            if (_predefinedChartLayouts != null)
            {
                foreach (var v in _predefinedChartLayouts)
                    v.AbortPreview = true;
            }
            if (ChartEditor == null)
                return;
            uint layoutsCount = ChartEditor.getChartLayoutsCount();
            if (layoutsCount > 0)
            {
                _predefinedChartLayouts = new List<PredefinedChartLayoutItem>();
                for (uint i = 0; i < layoutsCount; i++)
                {
                    var it = new PredefinedChartLayoutItem(ChartEditor, _resourcesProvider);
                    it.Index = i;
                    _predefinedChartLayouts.Add(it);
                }
            }
            RaisePropertyChanged("PredefinedChartLayouts");
        }

        /// <summary>
        /// Style items; an empty list makes the getter run UpdateStylesList.
        /// </summary>
        List<ChartStylesItem> _predefinedStyles = new List<ChartStylesItem>();
        public List<ChartStylesItem> PredefinedChartStyles
        {
            get
            {
                if (_predefinedStyles.Count == 0)
                    UpdateStylesList();
                return _predefinedStyles;
            }
            set
            {
                if (value != _predefinedStyles)
                {
                    _predefinedStyles = value;
                    RaisePropertyChanged("PredefinedChartStyles");
                }
            }
        }

        ChartStylesItem _selectedChartStyle;

        /// <summary>
        /// As with layouts, the field is assigned by ApplyChartStyle through the command, which
        /// receives StyleId rather than the item.
        /// </summary>
        public ChartStylesItem SelectedChartStyle
        {
            get { return _selectedChartStyle; }
            set
            {
                if (_selectedChartStyle != value)
                {
                    if (value != null)
                    {
                        ExecuteIfAllowed(ApplyChartStyleCommand, value.StyleId);
                    }
                    RaisePropertyChanged("SelectedChartStyle");
                }
            }
        }

        /// <summary>
        /// Records the item as selected and applies its Index in one committed change.
        /// </summary>
        [EditCommand(Factory = "mainModel.EditCommandFactory")]
        void ApplyChartLayout(PredefinedChartLayoutItem item)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("ApplyLayout", ChartEditor.getChartType());
            _selectedChartLayout = item;
            changeChart(() => ChartEditor.setLayout(item.Index));
        }

        /// <summary>
        /// Records the scheme and applies its Id, cast to PredefinedColor, in one committed change.
        /// </summary>
        [EditCommand(Factory = "mainModel.EditCommandFactory")]
        void ApplyChartColorScheme(ChartColorScheme scheme)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("ApplyColors", ChartEditor.getChartType());
            _selectedColorScheme = scheme;
            changeChart(() => ChartEditor.setColors((PredefinedColor)scheme.Id));
        }

        /// <summary>
        /// Applies the style and, in the same change, reselects the element the editor reports as
        /// selected. Afterwards the matching list item is found by id, and Find yields null when no
        /// item has that id. Reading PredefinedChartStyles here may build the list if it is empty.
        /// </summary>
        [EditCommand(Factory = "mainModel.EditCommandFactory")]
        void ApplyChartStyle(int styleId)
        {
            MiraLor.Controls.ChartAnalytics.LogAction("ApplyStyle", ChartEditor.getChartType());
            changeChart(() =>
            {
                ChartEditor.setStyleByID(styleId);
                SelectChartElement(ChartEditor.getSelectedChartElementId());
            });
            _selectedChartStyle = PredefinedChartStyles.Find((ChartStylesItem item) => item.StyleId == styleId);
        }

        /// <summary>
        /// Builds one item per style, pairing index i with the id at stylesIDs[i], and notes which
        /// index holds the current style. AutomationId is the item's position as text, so the third
        /// item gets "2". Old items get AbortPreview before the new list replaces them. The
        /// selection changes only when the current id is found; otherwise the previous selected
        /// item is kept. Assigning through the property setter raises PredefinedChartStyles,
        /// because the list is a new instance.
        /// </summary>
        void UpdateStylesList()
        {
            if (ChartEditor == null)
                return;
            uint styles = ChartEditor.getChartStylesCount();
            var stylesIDs = ChartEditor.getAvailableChartStyles();
            List<ChartStylesItem> res = new List<ChartStylesItem>();
            int currentStyleId = ChartEditor.getCurrentChartStyleID();
            int foundIndex = -1;
            for (int i = 0; i < (int)styles; i++)
            {
                ChartStylesItem item = new ChartStylesItem(ChartEditor);
                item.StyleIndex = i;
                item.StyleId = stylesIDs[i];
                item.AutomationId = res.Count.ToString();
                if (item.StyleId == currentStyleId)
                    foundIndex = i;
                item.Invalidate();
                res.Add(item);
            }
            AbortPreviews();
            if (styles > 0 && foundIndex != -1)
                _selectedChartStyle = res[foundIndex];
            PredefinedChartStyles = res;
            RaisePropertyChanged("SelectedChartStyle");
        }

        /// <summary>
        /// Tells every item in the current style list to stop its preview.
        /// </summary>
        void AbortPreviews()
        {
            foreach (var it in _predefinedStyles)
                it.AbortPreview = true;
        }


        /// <summary>
        /// Null until the first read. Once built, including the empty list built with no chart
        /// selected, it is returned as is.
        /// </summary>
        List<ChartColorScheme> _colorSchemes;
        public List<ChartColorScheme> ColorSchemes
        {
            get
            {
                if (_colorSchemes != null)
                    return _colorSchemes;
                return UpdateColorSchemes();
            }

        }

        ChartColorScheme _selectedColorScheme;
        /// <summary>
        /// Applies a differing, non-null scheme through its command, whose handler assigns the
        /// field. The change notification and the style list rebuild run on every set, even when
        /// the value is unchanged.
        /// </summary>
        public ChartColorScheme SelectedChartColorScheme
        {
            get { return _selectedColorScheme; }
            set
            {
                if (_selectedColorScheme != value)
                {
                    if (value != null)
                        ExecuteIfAllowed(ApplyChartColorSchemeCommand, value);
                }
                RaisePropertyChanged("SelectedChartColorScheme");
                UpdateStylesList();
            }
        }

        /// <summary>
        /// Creates one scheme per preview, taking six accents from _colors indices 0 to 5 and the
        /// Id from the palette. The scheme whose palette equals the chart's current one becomes the
        /// selected scheme. The new list is cached before the chart check, so a call without a
        /// chart caches an empty list.
        /// </summary>
        List<ChartColorScheme> UpdateColorSchemes()
        {
            _colorSchemes = new List<ChartColorScheme>();
            if (ChartEditor == null)
                return _colorSchemes;
            var previews = ChartEditor.getColorsPreview();
            var pal = ChartEditor.getPredefinedColor();
            for (int i = 0; i < previews.Count; i++)
            {
                _colorSchemes.Add(new ChartColorScheme()
                {
                    Accent1 = asMediaColor(previews[i]._colors[0]),
                    Accent2 = asMediaColor(previews[i]._colors[1]),
                    Accent3 = asMediaColor(previews[i]._colors[2]),
                    Accent4 = asMediaColor(previews[i]._colors[3]),
                    Accent5 = asMediaColor(previews[i]._colors[4]),
                    Accent6 = asMediaColor(previews[i]._colors[5]),
                    Id = (uint)previews[i]._palette
                });
                if ((uint)previews[i]._palette == (uint)pal)
                    _selectedColorScheme = _colorSchemes[_colorSchemes.Count - 1];
            }
            RaisePropertyChanged("SelectedChartColorScheme");
            return _colorSchemes;
        }

        /// <summary>
        /// Builds a WPF color from the document color's channels. Each channel is cast to byte,
        /// keeping its low eight bits.
        /// </summary>
        static System.Windows.Media.Color asMediaColor(DocumentLibrary.Color color)
        {
            return System.Windows.Media.Color.FromArgb((byte)color.getAlpha(), (byte)color.getRed(), (byte)color.getGreen(), (byte)color.getBlue());
        }

        #endregion

        #region Chart Selection

        /// <summary>
        /// Returns the host's chart editor only while it has a chart selection, and null otherwise;
        /// the null checks throughout depend on this. Members that use it without a check expect a
        /// chart to be selected.
        /// </summary>
        internal IChartEditor ChartEditor
        {
            get
            {
                var chartEditor = mainModel?.GetChartEditor();
                if (chartEditor != null && chartEditor.hasChartSelection())
                    return chartEditor;
                return null;
            }
        }

        /// <summary>
        /// Hands the selection to the host model.
        /// </summary>
        void SelectChartElement(ChartElementId elId)
        {
            mainModel.SelectChartElement(elId);
        }

        #endregion

        #region Change Handling

        /// <summary>
        /// Cancels any active preview first, so its uncommitted session is dropped before the edit.
        /// Then it opens a change session on the host if none is running, runs action through
        /// ChangeShape, and commits when commit is true. changed becomes true only when the wrapped
        /// delegate runs with a chart selected; otherwise action is skipped and nothing is
        /// committed. Passing commit as false leaves the session open for a later call to commit,
        /// as RemoveAllGridlines does.
        /// </summary>
        internal bool changeChart(Action action, bool commit = true)
        {
            if (inPreview)
                CancelPreviews();
            bool changed = false;
            if (!mainModel.IsPerformingChanges)
                mainModel.BeginChanges();
            mainModel.ChangeShape(() =>
            {
                changed = false;
                if (ChartEditor != null)
                {
                    action();
                    changed = true;
                }
            });
            if (changed && commit)
                mainModel.CommitChanges();
            return changed;
        }

        /// <summary>
        /// True from the first preview request until CancelPreviews. changeChart checks it so that
        /// a real edit discards the preview session.
        /// </summary>
        bool inPreview;

        /// <summary>
        /// Each Preview* method forwards its argument and the preview task's callback to the editor
        /// through ChartPreviewRequested. None of them commits.
        /// </summary>
        public void PreviewChartColorScheme(uint id)
        {
            ChartPreviewRequested((arg) => ChartEditor?.setColors((PredefinedColor)id, arg));
        }

        public void PreviewChartLayout(uint index)
        {
            ChartPreviewRequested((arg) => ChartEditor?.setLayout((uint)index, arg));
        }

        public void PreviewChartStyle(int index)
        {
            ChartPreviewRequested((arg) => ChartEditor?.setStyleByID((int)index, arg));
        }

        /// <summary>
        /// Cancels all queued preview tasks and, if the editor still has an open change, cancels
        /// the host's change session, undoing the preview. Does nothing when no preview is active.
        /// </summary>
        public void CancelPreviews()
        {
            if (inPreview)
            {
                ShapesPreviewManager.CancelAll();
                if (ChartEditor.isPerformingChanges())
                    mainModel.CancelChanges();
                inPreview = false;
            }
        }

        /// <summary>
        /// Either restarts the editor's open change, cancelling earlier preview tasks and their
        /// changes, or opens a fresh uncommitted session through changeChart. It then queues a task
        /// that applies action with the drawing callback. Unless drawing was cancelled, the task
        /// posts OnShapeChanged to the application dispatcher, so the host is notified on the UI
        /// thread.
        /// </summary>
        void ChartPreviewRequested(Action<DocumentLibrary.IUIAsyncCallback> action)
        {
            if (ChartEditor.isPerformingChanges())
            {
                ShapesPreviewManager.CancelAll();
                ChartEditor.cancelChanges();
                ChartEditor.beginChanges();
            }
            else
            {
                changeChart(() => { }, false);
            }
            inPreview = true;
            var task = new ChartPreviewTask(callback =>
            {
                action(callback);
                if (!callback.isDrawingCanceled())
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        mainModel.OnShapeChanged();
                    }));
                }
            });
            var handler = new ShapesPreviewTask(task);
            ShapesPreviewManager.AddTask(500, task);
        }

        #endregion

        #region Callbacks from native

        /// <summary>
        /// Called when the chart element selection changes. It clears both caches and re-raises the
        /// properties that depend on them.
        /// </summary>
        public void UpdateOnChartElementSelectionChanged()
        {
            InvalidateDataLabelProperties();
            InvalidateTrendlineAllowedTypes();
        }
        #endregion

        #region External controls commands

        /// <summary>
        /// Each command below is created on first read through the host's EditCommandFactory and
        /// kept in its field, so later reads return the same instance. Parameterless actions are
        /// wrapped in a DelegateCommand that ignores its argument. Typed ones use
        /// TypedDelegateCommand with the parameter type.
        /// </summary>
        ICommand __toggleChartAxesCommand;
        public ICommand ToggleChartAxesCommand
        {
            get
            {
                return __toggleChartAxesCommand ?? (__toggleChartAxesCommand = mainModel.EditCommandFactory.Create(new DelegateCommand(ToggleChartAxes)));
            }
        }

        ICommand __toggleChartTitleCommand;
        public ICommand ToggleChartTitleCommand
        {
            get
            {
                return __toggleChartTitleCommand ?? (__toggleChartTitleCommand = mainModel.EditCommandFactory.Create(new DelegateCommand(ToggleChartTitle)));
            }
        }

        ICommand __toggleDataLabelsCommand;
        public ICommand ToggleDataLabelsCommand
        {
            get
            {
                return __toggleDataLabelsCommand ?? (__toggleDataLabelsCommand = mainModel.EditCommandFactory.Create(new DelegateCommand(ToggleDataLabels)));
            }
        }

        ICommand __toggleGridlinesCommand;
        public ICommand ToggleGridlinesCommand
        {
            get
            {
                return __toggleGridlinesCommand ?? (__toggleGridlinesCommand = mainModel.EditCommandFactory.Create(new DelegateCommand(ToggleGridlines)));
            }
        }

        ICommand __toggleChartLegendCommand;
        public ICommand ToggleChartLegendCommand
        {
            get
            {
                return __toggleChartLegendCommand ?? (__toggleChartLegendCommand = mainModel.EditCommandFactory.Create(new DelegateCommand(ToggleChartLegend)));
            }
        }

        ICommand __toggleErrorBarsCommand;
        public ICommand ToggleErrorBarsCommand
        {
            get
            {
                return __toggleErrorBarsCommand ?? (__toggleErrorBarsCommand = mainModel.EditCommandFactory.Create(new DelegateCommand(ToggleErrorBars)));
            }
        }

        ICommand __toggleTrendlineCommand;
        public ICommand ToggleTrendlineCommand
        {
            get
            {
                return __toggleTrendlineCommand ?? (__toggleTrendlineCommand = mainModel.EditCommandFactory.Create(new DelegateCommand(ToggleTrendline)));
            }
        }

        /// <summary>
        /// Typed as bool, so the view passes true to show the axis and false to hide it.
        /// </summary>
        ICommand __togglePrimaryHorizontalAxisCommand;
        public ICommand TogglePrimaryHorizontalAxisCommand
        {
            get
            {
                return __togglePrimaryHorizontalAxisCommand ?? (__togglePrimaryHorizontalAxisCommand = mainModel.EditCommandFactory.Create(new TypedDelegateCommand<bool>(TogglePrimaryHorizontalAxis)));
            }
        }

        ICommand __togglePrimaryVerticalAxisCommand;
        public ICommand TogglePrimaryVerticalAxisCommand
        {
            get
            {
                return __togglePrimaryVerticalAxisCommand ?? (__togglePrimaryVerticalAxisCommand = mainModel.EditCommandFactory.Create(new TypedDelegateCommand<bool>(TogglePrimaryVerticalAxis)));
            }
        }

        ICommand __togglePrimaryDepthAxisCommand;
        public ICommand TogglePrimaryDepthAxisCommand
        {
            get
            {
                return __togglePrimaryDepthAxisCommand ?? (__togglePrimaryDepthAxisCommand = mainModel.EditCommandFactory.Create(new TypedDelegateCommand<bool>(TogglePrimaryDepthAxis)));
            }
        }

        ICommand __showChartAxesMoreOptions;
        public ICommand ShowChartAxesMoreOptions
        {
            get
            {
                return __showChartAxesMoreOptions ?? (__showChartAxesMoreOptions =
                    mainModel.EditCommandFactory.Create(
                        new DelegateCommand(_ => OpenAxesMoreOptions())));
            }
        }
        
        ICommand __togglePrimaryVerticalMajorGridlines;
        public ICommand TogglePrimaryVerticalMajorGridlines
        {
            get
            {
                return __togglePrimaryVerticalMajorGridlines ?? (__togglePrimaryVerticalMajorGridlines = mainModel.EditCommandFactory.Create(new DelegateCommand(_ => ToggleVerticalMajorGridlines())));
            }
        }

        ICommand __togglePrimaryVerticalMinorGridlines;
        public ICommand TogglePrimaryVerticalMinorGridlines
        {
            get
            {
                return __togglePrimaryVerticalMinorGridlines ?? (__togglePrimaryVerticalMinorGridlines = mainModel.EditCommandFactory.Create(new DelegateCommand(_ => ToggleVerticalMinorGridlines())));
            }
        }

        ICommand __togglePrimaryHorizontalMajorGridlines;
        public ICommand TogglePrimaryHorizontalMajorGridlines
        {
            get
            {
                return __togglePrimaryHorizontalMajorGridlines ?? (__togglePrimaryHorizontalMajorGridlines = mainModel.EditCommandFactory.Create(new DelegateCommand(_ => ToggleHorizontalMajorGridlines())));
            }
        }

        ICommand __togglePrimaryHorizontalMinorGridlines;
        public ICommand TogglePrimaryHorizontalMinorGridlines
        {
            get
            {
                return __togglePrimaryHorizontalMinorGridlines ?? (__togglePrimaryHorizontalMinorGridlines = mainModel.EditCommandFactory.Create(new DelegateCommand(_ => ToggleHorizontalMinorGridlines())));
            }
        }

        ICommand __togglePrimaryDepthMajorGridlines;
        public ICommand TogglePrimaryDepthMajorGridlines
        {
            get
            {
                return __togglePrimaryDepthMajorGridlines ?? (__togglePrimaryDepthMajorGridlines = mainModel.EditCommandFactory.Create(new DelegateCommand(_ => ToggleDepthMajorGridlines())));
            }
        }

        ICommand __togglePrimaryDepthMinorGridlines;
        public ICommand TogglePrimaryDepthMinorGridlines
        {
            get
            {
                return __togglePrimaryDepthMinorGridlines ?? (__togglePrimaryDepthMinorGridlines = mainModel.EditCommandFactory.Create(new DelegateCommand(_ => ToggleDepthMinorGridlines())));
            }
        }

        ICommand __showChartGridlinesMoreOptions;
        public ICommand ShowChartGridlinesMoreOptions
        {
            get
            {
                return __showChartGridlinesMoreOptions ?? (__showChartGridlinesMoreOptions =
                    mainModel.EditCommandFactory.Create(
                        new DelegateCommand(_ => OpenGridlinesMoreOptions())));
            }
        }

        ICommand __setChartTitleNone;
        public ICommand SetChartTitleNone
        {
            get
            {
                return __setChartTitleNone ?? (__setChartTitleNone = mainModel.EditCommandFactory.Create(new DelegateCommand(_ => RemoveChartTitle())));
            }
        }

        ICommand __setChartTitleAbove;
        public ICommand SetChartTitleAbove
        {
            get
            {
                return __setChartTitleAbove ?? (__setChartTitleAbove = mainModel.EditCommandFactory.Create(new DelegateCommand(_ => AddChartTitleAbove())));
            }
        }

        ICommand __showChartTitleMoreOptions;
        public ICommand ShowChartTitleMoreOptions
        {
            get
            {
                return __showChartTitleMoreOptions ?? (__showChartTitleMoreOptions =
                    mainModel.EditCommandFactory.Create(
                        new DelegateCommand(_ => OpenTitleMoreOptions())));
            }
        }

        ICommand __removeLegend;
        public ICommand RemoveLegend
        {
            get
            {
                return __removeLegend ?? (__removeLegend = mainModel.EditCommandFactory.Create(new DelegateCommand(_ => RemoveLegendIfPresent())));
            }
        }

        /// <summary>
        /// Takes a LegendPosition; passing the position the legend already has does nothing.
        /// </summary>
        ICommand __setLegendPositionCommand;
        public ICommand SetLegendPositionCommand
        {
            get
            {
                return __setLegendPositionCommand ?? (__setLegendPositionCommand = mainModel.EditCommandFactory.Create(new TypedDelegateCommand<LegendPosition>(SetLegendPosition)));
            }
        }

        ICommand __showChartLegendMoreOptions;
        public ICommand ShowChartLegendMoreOptions
        {
            get
            {
                return __showChartLegendMoreOptions ?? (__showChartLegendMoreOptions =
                    mainModel.EditCommandFactory.Create(
                        new DelegateCommand(_ => OpenLegendMoreOptions())));
            }
        }

        /// <summary>
        /// Takes a DataLabelPosition; see ApplyDataLabelPosition for when it changes the chart.
        /// </summary>
        ICommand __setDataLabelPositionCommand;
        public ICommand SetDataLabelPositionCommand
        {
            get
            {
                return __setDataLabelPositionCommand ?? (__setDataLabelPositionCommand = mainModel.EditCommandFactory.Create(new TypedDelegateCommand<DataLabelPosition>(ApplyDataLabelPosition)));
            }
        }

        ICommand __showChartDataLabelsMoreOptions;
        public ICommand ShowChartDataLabelsMoreOptions
        {
            get
            {
                return __showChartDataLabelsMoreOptions ?? (__showChartDataLabelsMoreOptions =
                    mainModel.EditCommandFactory.Create(
                        new DelegateCommand(_ => OpenDataLabelsMoreOptions())));
            }
        }

        ICommand __setErrorBarTypeCommand;
        public ICommand SetErrorBarTypeCommand
        {
            get
            {
                return __setErrorBarTypeCommand ?? (__setErrorBarTypeCommand = mainModel.EditCommandFactory.Create(new TypedDelegateCommand<ErrorBarValueType>(ApplyErrorBarType)));
            }
        }


        ICommand __showErrorBarsMoreOptions;
        public ICommand ShowErrorBarsMoreOptions
        {
            get
            {
                return __showErrorBarsMoreOptions ?? (__showErrorBarsMoreOptions =
                    mainModel.EditCommandFactory.Create(
                        new DelegateCommand(_ => OpenErrorBarsMoreOptions())));
            }
        }

        ICommand __setTrendlineTypeCommand;
        public ICommand SetTrendlineTypeCommand
        {
            get
            {
                return __setTrendlineTypeCommand ?? (__setTrendlineTypeCommand = mainModel.EditCommandFactory.Create(new TypedDelegateCommand<TrendlineType>(ApplyTrendlineType)));
            }
        }

        ICommand __showTrendlineMoreOptions;
        public ICommand ShowTrendlineMoreOptions
        {
            get
            {
                return __showTrendlineMoreOptions ?? (__showTrendlineMoreOptions =
                    mainModel.EditCommandFactory.Create(
                        new DelegateCommand(_ => OpenTrendlineMoreOptions())));
            }
        }

        /// <summary>
        /// Receives the layout item itself, and ApplyChartLayout applies its Index.
        /// </summary>
        ICommand __applyChartLayoutCommand;
        public ICommand ApplyChartLayoutCommand
        {
            get
            {
                return __applyChartLayoutCommand ?? (__applyChartLayoutCommand = mainModel.EditCommandFactory.Create(new TypedDelegateCommand<PredefinedChartLayoutItem>(ApplyChartLayout)));
            }
        }

        ICommand __applyChartColorSchemeCommand;
        public ICommand ApplyChartColorSchemeCommand
        {
            get
            {
                return __applyChartColorSchemeCommand ?? (__applyChartColorSchemeCommand = mainModel.EditCommandFactory.Create(new TypedDelegateCommand<ChartColorScheme>(ApplyChartColorScheme)));
            }
        }

        /// <summary>
        /// Takes the style id, not the list index, which matches what SelectedChartStyle passes.
        /// </summary>
        ICommand __applyChartStyleCommand;
        public ICommand ApplyChartStyleCommand
        {
            get
            {
                return __applyChartStyleCommand ?? (__applyChartStyleCommand = mainModel.EditCommandFactory.Create(new TypedDelegateCommand<int>(ApplyChartStyle)));
            }
        }


        #endregion
    }
}
