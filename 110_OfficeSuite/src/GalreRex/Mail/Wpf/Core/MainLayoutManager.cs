/*
 * Keeps a mail window's grid columns and rows sized to fill their container and saves those sizes
 * in layout settings. It switches the reading pane between right and bottom layouts through a
 * registered global command. The hosting view assigns the column and row definitions and the
 * LayoutContainer. On the container's Initialized event the saved layout type is loaded, and on
 * Loaded the saved sizes are restored. From then on, resizes and splitter drags are measured with
 * LengthCalculation objects, fitted to the container, and applied. Each applied length is written
 * back to the settings through a static event, and saving is throttled.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using GalreRex.Framework;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.Events;
using GalreRex.Mail.Wpf.Extensions;
using GalreRex.Organizer.Common.Enums;
using Prism.Commands;

namespace GalreRex.Mail.Wpf.Core
{
    /// <summary>
    /// Mediates between grid definitions assigned by the view, persisted layout settings and the
    /// reading-pane toggle command.
    /// </summary>
    public class MainLayoutManager : IMainLayoutManager, INotifyPropertyChanged
    {
        private readonly IGlobalCommands globalCommands;
        /// <summary>
        /// Local handler that the constructor registers with the global ToggleReadingPaneLayout
        /// composite command.
        /// </summary>
        private readonly DelegateCommand<object> toggleReadingPaneLayoutCommand;
        private readonly IMessenger messenger;
        private readonly IDispatcher dispatcher;
        private readonly ILayoutSettings layoutSettings;
        private readonly ILogger logger;
        private const int MainGridRightColumnIndex = 1;
        /// <summary>
        /// Tolerance in device-independent pixels when comparing summed track sizes with the
        /// container size.
        /// </summary>
        private const int layoutRoundingThreshold = 1;
        private FrameworkElement layoutContainer;
        /// <summary>
        /// Each pushed item marks a layout change; the constructor's throttled subscription turns
        /// bursts of changes into single saves.
        /// </summary>
        private readonly Subject<object> layoutChanged = new Subject<object>();
        private ReadingPaneLayoutType readingPaneLayout;

        public MainLayoutManager(
            ILogger logger,
            IGlobalCommands globalCommands,
            IMessageBroker messageBroker,
            IDispatcher dispatcher,
            ILayoutSettings layoutSettings)
        {
            this.dispatcher = dispatcher;
            this.messenger = messageBroker;
            this.globalCommands = globalCommands;
            this.logger = logger;
            // IsActive is set to true so the command takes part when the composite command
            // executes.
            this.toggleReadingPaneLayoutCommand = new DelegateCommand<object>(this.OnToggleReadingPaneLayoutExecuted);
            this.toggleReadingPaneLayoutCommand.IsActive = true;
            this.globalCommands.ToggleReadingPaneLayout.RegisterCommand(this.toggleReadingPaneLayoutCommand);
            this.layoutSettings = layoutSettings;
            // Throttle emits only after 500 ms with no further change, so a splitter drag saves
            // once when it stops. ObserveOnDispatcher runs Save on the dispatcher of the thread
            // that constructs this object.
            layoutChanged.Throttle(TimeSpan.FromMilliseconds(500))
                .ObserveOnDispatcher()
                .Subscribe(_ =>
                {
                    layoutSettings.Save();
                    logger.Log(LogType.Debug, "Layout settings saved");
                });
            layoutSettings.Load();
            // Subscribing to its own PropertyChanged lets every ReadingPaneLayout change be
            // written to the settings in one place.
            this.PropertyChanged += this.MainLayoutManager_PropertyChanged;
            // CalculationApplied is static, so this handler receives applications made through any
            // LengthCalculation. TargetEquals filters them down to this manager's own definitions.
            LengthCalculation.CalculationApplied += this.LengthCalculationOnCalculationApplied;
        }

        /// <summary>
        /// Writes an applied pixel length back to the setting that belongs to the matching column
        /// or row. Because it runs on every ApplyLength call, resizing, dragging and restoring all
        /// update the settings without saving explicitly.
        /// </summary>
        private void LengthCalculationOnCalculationApplied(object sender, LengthCalculationAppliedEventArgs e)
        {
            var length = e.Calculation.ActualLength;

            // TargetEquals compares references, so this only matches when the same
            // ColumnDefinition instance is assigned to LeftColumn.
            if (e.Target.TargetEquals(this.LeftColumn))
            {
                this.layoutSettings.VerticalLayoutLeftColumnWidth = length;
            }
            else if (e.Target.TargetEquals(this.RightColumn))
            {
                this.layoutSettings.VerticalLayoutRightColumnWidth = length;
            }
            else if (e.Target.TargetEquals(this.MiddleColumn))
            {
                this.layoutSettings.VerticalLayoutMiddleColumnWidth = length;
            }
            else if (e.Target.TargetEquals(this.TopRow))
            {
                this.layoutSettings.HorizontalLayoutListViewHeigth = length;
            }
            else if (e.Target.TargetEquals(this.BottomRow))
            {
                this.layoutSettings.HorizontalLayoutReadingPaneHeight = length;
            }
        }

        /// <summary>
        /// Copies the new layout type into the settings and schedules a throttled save.
        /// </summary>
        private void MainLayoutManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.ReadingPaneLayout))
            {
                this.layoutSettings.ReadingPaneLayoutType = this.readingPaneLayout;
                this.NotifyLayoutChanged();
            }
        }

        public ColumnDefinition LeftColumn { get; set; }

        public ColumnDefinition RightColumn { get; set; }

        public ColumnDefinition MiddleColumn { get; set; }

        public RowDefinition TopRow { get; set; }
        public RowDefinition BottomRow { get; set; }

        /// <summary>
        /// Moves the Initialized and Loaded handlers from the old container to the new one.
        /// SizeChanged is removed here but only added again in the Loaded handler.
        /// </summary>
        public FrameworkElement LayoutContainer
        {
            get => this.layoutContainer;

            set
            {
                if (this.layoutContainer != value)
                {
                    if (this.layoutContainer != null)
                    {
                        this.layoutContainer.SizeChanged -= this.LayoutContainer_SizeChanged;
                        this.layoutContainer.Initialized -= this.LayoutContainer_Initialized;
                        this.layoutContainer.Loaded -= this.LayoutContainer_Loaded;
                    }

                    this.layoutContainer = value;

                    if (this.LayoutContainer != null)
                    {
                        this.layoutContainer.Initialized += this.LayoutContainer_Initialized;
                        this.layoutContainer.Loaded += this.LayoutContainer_Loaded;
                    }
                }
            }
        }

        /// <summary>
        /// SizeChanged is attached only after load, so fitting starts once restore has run on real
        /// ActualWidth and ActualHeight values.
        /// </summary>
        private void LayoutContainer_Loaded(object sender, RoutedEventArgs e)
        {
            this.layoutContainer.SizeChanged += this.LayoutContainer_SizeChanged;
            this.RestoreLayout();
        }

        /// <summary>
        /// Reloads settings before the layout type is read. Setting ReadingPaneLayout raises
        /// PropertyChanged only if the value differs from the current one.
        /// </summary>
        private void LayoutContainer_Initialized(object sender, EventArgs e)
        {
            this.layoutSettings.Load();
            this.ReadingPaneLayout = this.layoutSettings.ReadingPaneLayoutType;
        }

        private void NotifyLayoutChanged()
        {
            this.layoutChanged.OnNext(null);
        }

        /// <summary>
        /// Handles the global toggle; the parameter must be a boxed ReadingPaneLayoutType or the
        /// unboxing cast throws.
        /// </summary>
        private void OnToggleReadingPaneLayoutExecuted(object newReadingPanelLayout)
        {
            ReadingPaneLayoutType newOrientation = (ReadingPaneLayoutType)newReadingPanelLayout;

            if (this.ReadingPaneLayout != newOrientation)
            {
                // Announces the change through the messenger before the value changes, so
                // listeners can react while the old layout is still shown.
                this.messenger.Send(new ReadingPanelLayoutChanging());

                // Defers the switch to Loaded dispatcher priority instead of setting it inline.
                this.dispatcher.InvokeAsync(() => { this.ReadingPaneLayout = newOrientation; }, DispatcherPriority.Loaded);
            }
        }

        /// <summary>
        /// Refits all three columns to a new container width and does nothing unless all three are
        /// assigned. RightColumn is listed first, so it absorbs the difference before the others.
        /// </summary>
        private void UpdateColumns(double totalWidth)
        {
            if (this.RightColumn != null && this.LeftColumn != null && this.MiddleColumn != null)
            {
                var calculations = new[]
                {
                    new LengthCalculation(this.RightColumn),
                    new LengthCalculation(this.LeftColumn),
                    new LengthCalculation(this.MiddleColumn),
                };

                this.AdjustLengthsToFitInTheLayoutContainer(totalWidth, calculations);

                foreach (var calculation in calculations)
                {
                    calculation.ApplyLength();
                }
            }
        }

        /// <summary>
        /// Row counterpart of UpdateColumns; BottomRow is first, so the reading pane row absorbs
        /// height changes first.
        /// </summary>
        private void UpdateRows(double totalHeight)
        {
            if (this.TopRow != null && this.BottomRow != null)
            {
                var calculations = new[]
                {
                    new LengthCalculation(this.BottomRow),
                    new LengthCalculation(this.TopRow),
                };

                this.AdjustLengthsToFitInTheLayoutContainer(totalHeight, calculations);

                foreach (var calculation in calculations)
                {
                    calculation.ApplyLength();
                }
            }
        }

        private void LayoutContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                this.UpdateColumns(e.NewSize.Width);
            }

            if (e.HeightChanged)
            {
                this.UpdateRows(e.NewSize.Height);
            }

            // Notifies even if neither dimension changed; the throttle merges these notifications.
            this.NotifyLayoutChanged();
        }

        /// <summary>
        /// Makes the lengths sum to the container length by giving the remaining difference to each
        /// calculation in array order until the sum is within the threshold. Example: container
        /// 1000, lengths 300, 400 and 200 sum to 900. The first calculation gets 300 + 100 = 400
        /// and the loop stops. If its MaxLength were 350, it would clamp to 350, leaving 50 for the
        /// next one. Calculations are only changed, not applied.
        /// </summary>
        private void AdjustLengthsToFitInTheLayoutContainer(double layoutContainerLength, LengthCalculation[] calculations)
        {
            var totalLength = this.GetTotalLength(calculations);

            // Sums within one pixel are left alone to avoid churn from layout rounding.
            if (Math.Abs(layoutContainerLength - totalLength) > layoutRoundingThreshold)
            {
                for (int i = 0; i < calculations.Count(); i++)
                {
                    totalLength = this.GetTotalLength(calculations);

                    var calculation = calculations[i];

                    var difference = layoutContainerLength - totalLength;

                    // Min, max and zero clamping in the Length setter can leave part of the
                    // difference for later entries.
                    calculation.Length = calculation.ActualLength + difference;

                    totalLength = this.GetTotalLength(calculations);

                    // Stops early once fitted so later entries keep their measured lengths.
                    if (Math.Abs(layoutContainerLength - totalLength) < layoutRoundingThreshold)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sums the pending lengths of the calculations, not the live ActualWidth or ActualHeight
        /// of the grid.
        /// </summary>
        private double GetTotalLength(LengthCalculation[] calculations)
        {
            double sum = 0;
            for (int i = 0; i < calculations.Count(); i++)
            {
                sum += calculations[i].ActualLength;
            }

            return sum;
        }

        /// <summary>
        /// Setting a new value writes it to settings and schedules a save through
        /// MainLayoutManager_PropertyChanged; setting an equal value does nothing.
        /// </summary>
        public ReadingPaneLayoutType ReadingPaneLayout
        {
            get => this.readingPaneLayout;
            set
            {
                if (this.readingPaneLayout != value)
                {
                    this.readingPaneLayout = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Resizes tracks for a grid splitter drag. The column or row next to the dragged splitter
        /// takes the drag delta, the opposite track takes the remainder, and the fit pass corrects
        /// clamping before only the changed tracks are applied.
        /// </summary>
        public void OnGridSplitterDrag(MainLayoutElementType layoutElementType, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.ReadingPaneLayout == ReadingPaneLayoutType.RightReadingPane)
            {
                LengthCalculation leftColumnCalc = new LengthCalculation(this.LeftColumn);
                LengthCalculation middleColumnCalc = new LengthCalculation(this.MiddleColumn);
                LengthCalculation rightColumnCalc = new LengthCalculation(this.RightColumn);

                if (layoutElementType == MainLayoutElementType.MiddleRightColumnGridSplitter)
                {
                    // The middle column grows by the drag, and the right column takes whatever
                    // width the left and middle columns leave.
                    middleColumnCalc.Length = this.MiddleColumn.ActualWidth + e.HorizontalChange;
                    rightColumnCalc.Length = this.LayoutContainer.ActualWidth - this.LeftColumn.ActualWidth - middleColumnCalc.ActualLength;

                    // The right column is listed first, so if the middle column was clamped, the
                    // right column absorbs the leftover width.
                    this.AdjustLengthsToFitInTheLayoutContainer(this.LayoutContainer.ActualWidth, new[]
                    {
                        rightColumnCalc,
                        middleColumnCalc,
                        leftColumnCalc
                    });

                    // The left column is measured for the fit but not applied, so this splitter
                    // never changes it.
                    middleColumnCalc.ApplyLength();
                    rightColumnCalc.ApplyLength();
                }
                else if (layoutElementType == MainLayoutElementType.LeftMiddleColumnGridSplitter)
                {
                    var newLeftColumnActualLength = this.LeftColumn.ActualWidth + e.HorizontalChange;

                    leftColumnCalc.Length = newLeftColumnActualLength;
                    // The middle column keeps its width, and the right column shrinks or grows
                    // opposite to the left column.
                    rightColumnCalc.Length = this.LayoutContainer.ActualWidth - newLeftColumnActualLength - this.MiddleColumn.ActualWidth;

                    this.AdjustLengthsToFitInTheLayoutContainer(this.LayoutContainer.ActualWidth, new[]
                    {
                        leftColumnCalc,
                        rightColumnCalc,
                        middleColumnCalc,
                    });

                    leftColumnCalc.ApplyLength();
                    rightColumnCalc.ApplyLength();
                }
            }
            else if (this.ReadingPaneLayout == ReadingPaneLayoutType.BottomReadingPane)
            {
                if (layoutElementType == MainLayoutElementType.ReadingPaneRowSplitter)
                {
                    LengthCalculation topRowCalc = new LengthCalculation(this.TopRow);
                    LengthCalculation bottomRowCalc = new LengthCalculation(this.BottomRow);

                    // The top row takes the vertical drag, and the bottom row is set to the rest
                    // of the container height.
                    topRowCalc.Length = topRowCalc.ActualLength + e.VerticalChange;
                    bottomRowCalc.Length = this.LayoutContainer.ActualHeight - topRowCalc.ActualLength;

                    this.AdjustLengthsToFitInTheLayoutContainer(this.LayoutContainer.ActualHeight, new[]
                    {
                        topRowCalc,
                        bottomRowCalc
                    });

                    topRowCalc.ApplyLength();
                    bottomRowCalc.ApplyLength();
                }
                else if (layoutElementType == MainLayoutElementType.LeftMiddleColumnGridSplitter)
                {
                    // In the bottom layout the left column is applied directly without fitting,
                    // and the remaining width is left to the grid.
                    LengthCalculation leftColumnCalc = new LengthCalculation(this.LeftColumn)
                    {
                        Length = this.LeftColumn.ActualWidth + e.HorizontalChange
                    };

                    leftColumnCalc.ApplyLength();
                }
            }

            // Runs for every drag, including element types that did not match and changed nothing.
            this.NotifyLayoutChanged();
        }

        /// <summary>
        /// Applies saved sizes for the current layout type. A saved value of zero or less keeps the
        /// track's current measured size, and the tracks are fitted to the container before being
        /// applied. LayoutContainer must be assigned before this is called.
        /// </summary>
        public void RestoreLayout()
        {
            if (this.ReadingPaneLayout == ReadingPaneLayoutType.RightReadingPane)
            {
                LengthCalculation leftColumnCalc = new LengthCalculation(this.LeftColumn);

                if (this.layoutSettings.VerticalLayoutLeftColumnWidth > 0)
                {
                    leftColumnCalc.Length = this.layoutSettings.VerticalLayoutLeftColumnWidth;
                }

                LengthCalculation rightColumnCalc = new LengthCalculation(this.RightColumn);

                if (this.layoutSettings.VerticalLayoutRightColumnWidth > 0)
                {
                    rightColumnCalc.Length = this.layoutSettings.VerticalLayoutRightColumnWidth;
                }

                LengthCalculation middleColumnCalc = new LengthCalculation(this.MiddleColumn);

                if (this.layoutSettings.VerticalLayoutMiddleColumnWidth > 0)
                {
                    middleColumnCalc.Length = this.layoutSettings.VerticalLayoutMiddleColumnWidth;
                }

                // The right column comes first, so a saved set that no longer matches the window
                // width is corrected mostly on the reading pane.
                this.AdjustLengthsToFitInTheLayoutContainer(this.LayoutContainer.ActualWidth, new[]
                {
                    rightColumnCalc,
                    middleColumnCalc,
                    leftColumnCalc
                });

                leftColumnCalc.ApplyLength();
                rightColumnCalc.ApplyLength();
                middleColumnCalc.ApplyLength();
            }
            else if (this.ReadingPaneLayout == ReadingPaneLayoutType.BottomReadingPane)
            {
                // The bottom layout restores the left column width along with the row heights; the
                // left column is not part of the height fit.
                LengthCalculation leftColumnCalc = new LengthCalculation(this.LeftColumn);

                if (this.layoutSettings.VerticalLayoutLeftColumnWidth > 0)
                {
                    leftColumnCalc.Length = this.layoutSettings.VerticalLayoutLeftColumnWidth;
                }

                LengthCalculation topRowCalc = new LengthCalculation(this.TopRow);

                if (this.layoutSettings.HorizontalLayoutListViewHeigth > 0)
                {
                    topRowCalc.Length = this.layoutSettings.HorizontalLayoutListViewHeigth;
                }

                LengthCalculation bottomRowCalc = new LengthCalculation(this.BottomRow);

                if (this.layoutSettings.HorizontalLayoutReadingPaneHeight > 0)
                {
                    bottomRowCalc.Length = this.layoutSettings.HorizontalLayoutReadingPaneHeight;
                }

                this.AdjustLengthsToFitInTheLayoutContainer(this.LayoutContainer.ActualHeight, new[]
                {
                    topRowCalc,
                    bottomRowCalc,
                });

                topRowCalc.ApplyLength();
                bottomRowCalc.ApplyLength();
                leftColumnCalc.ApplyLength();
            }
        }

        /// <summary>
        /// Carries the target and the calculation whose length was just applied to
        /// CalculationApplied listeners.
        /// </summary>
        protected class LengthCalculationAppliedEventArgs
        {
            public LengthCalculationAppliedEventArgs(ICalculationTarget target, LengthCalculation calculation)
            {
                this.Target = target;
                this.Calculation = calculation;
            }

            public ICalculationTarget Target { get; }

            public LengthCalculation Calculation { get; }
        }

        /// <summary>
        /// Holds a proposed length for one grid track, starting from its measured size, clamped to
        /// the track's limits, and written only when ApplyLength is called.
        /// </summary>
        protected class LengthCalculation
        {
            internal static event EventHandler<LengthCalculationAppliedEventArgs> CalculationApplied;

            public LengthCalculation(ColumnDefinition column)
                : this(new ColumnCalculationTarget(column))
            {
            }

            public LengthCalculation(RowDefinition row)
                : this(new RowCalculationTarget(row))
            {
            }

            /// <summary>
            /// ActualLength starts as the track's current rendered size, so an unset Length keeps
            /// the track as it is.
            /// </summary>
            public LengthCalculation(ICalculationTarget target)
            {
                this.Target = target;

                this.ActualLength = this.Target.ActualLength;
            }

            public ICalculationTarget Target { get; private set; }

            public double ActualLength { get; private set; }

            /// <summary>
            /// Write-only; clamps to zero, then to MinLength and MaxLength. Example: with MinWidth
            /// 100, a value of -20 becomes 0 and then 100. With MaxLength infinite, as is the WPF
            /// default, no upper clamp happens.
            /// </summary>
            public double Length
            {
                set
                {
                    this.ActualLength = value > 0 ? value : 0;

                    if (value < this.Target.MinLength)
                    {
                        this.ActualLength = this.Target.MinLength;
                    }

                    if (value > this.Target.MaxLength)
                    {
                        this.ActualLength = this.Target.MaxLength;
                    }
                }
            }

            /// <summary>
            /// Writes the length as fixed pixels and then raises the static CalculationApplied
            /// event, which is how sizes reach the settings.
            /// </summary>
            public void ApplyLength()
            {
                this.Target.SetLength(this.ActualLength);
                CalculationApplied?.Invoke(this, new LengthCalculationAppliedEventArgs(Target, this));
            }
        }

        /// <summary>
        /// Hides whether a calculation is acting on a row or a column.
        /// </summary>
        protected interface ICalculationTarget
        {
            double ActualLength { get; }
            double MinLength { get; }
            double MaxLength { get; }
            void SetLength(double newLength);
            bool TargetEquals(object subject);
        }

        private class RowCalculationTarget : ICalculationTarget
        {
            private RowDefinition row;
            public RowCalculationTarget(RowDefinition row)
            {
                this.row = row;
            }

            public double ActualLength => this.row.ActualHeight;
            public double MaxLength => this.row.MaxHeight;
            public double MinLength => this.row.MinHeight;

            public void SetLength(double newLength)
            {
                // SetCurrentValue changes the height without replacing a binding or style on the
                // property. The pixel unit turns star or auto rows into fixed sizes.
                this.row.SetCurrentValue(RowDefinition.HeightProperty, new GridLength(newLength, GridUnitType.Pixel));
            }

            /// <summary>
            /// Reference equality with the wrapped RowDefinition.
            /// </summary>
            public bool TargetEquals(object subject)
            {
                return this.row == subject;
            }
        }

        /// <summary>
        /// Column counterpart of RowCalculationTarget, mapping lengths to widths.
        /// </summary>
        private class ColumnCalculationTarget : ICalculationTarget
        {
            private ColumnDefinition column;
            public ColumnCalculationTarget(ColumnDefinition column)
            {
                this.column = column;
            }

            public double ActualLength => this.column.ActualWidth;
            public double MaxLength => this.column.MaxWidth;
            public double MinLength => this.column.MinWidth;

            public void SetLength(double newLength)
            {
                this.column.SetCurrentValue(ColumnDefinition.WidthProperty, new GridLength(newLength, GridUnitType.Pixel));
            }

            public bool TargetEquals(object subject)
            {
                return this.column == subject;
            }
        }
    }
}
