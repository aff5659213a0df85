/*
 * Draws a horizontal calendar timeline as a WPF ItemsControl whose template, item template and
 * part styles are built in code in the constructor, with one row per item under a shared header,
 * grid and slider. Each template part is flagged with RegisterOnTimelineControl.IsEnabled, and
 * RegisterChild stores the panels, scroll buttons and slider it receives so later changes can
 * re-measure them or move the slider. Dependency property changes take one of three paths: the
 * working-day settings rebuild the DateService, the culture resets the hour format, and the period
 * and scale values invalidate panel measures. The slider reports scrolling back through
 * VisiblePeriodStart, while selection and highlight changes move the slider's anchor so the period
 * appears centred. RefreshCommand runs once slider, VisualizationInfo and command all exist,
 * receiving the visible period widened by one interval on each side.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using CommonServiceLocator;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using Enumerable = System.Linq.Enumerable;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    public class Timeline : ItemsControl
    {
        /// <summary>
        /// Created once with the control and read only through the internal DevicePixelSnap
        /// property.
        /// </summary>
        private readonly DevicePixelSnapSource devicePixelSnapSource = new DevicePixelSnapSource();

        /// <summary>
        /// Set by InitializeFormats from the culture's short time pattern; chooses which branch
        /// FormatHour takes.
        /// </summary>
        private bool isTime24hFormat;

        // Store the cellNumbers and use them to fire SetSliderAnchorDate when needed.
        private long cellNumbers;

        /// <summary>
        /// The TimelineSlider most recently passed to RegisterChild, null until then; the highlight
        /// handler, InitializeDateService and TryRefreshTimelinePeriods check it before use.
        /// </summary>
        private TimelineSlider slider;

        /// <summary>
        /// Becomes true after the first refresh that actually executed RefreshCommand; from then on
        /// only Slider_ValueFitInRange triggers refreshes.
        /// </summary>
        private bool initiallyRefreshed;
        private readonly ILogger logger;
        /// <summary>
        /// Backing field of VisualizationInfo; while null, selection changes and refreshes do
        /// nothing.
        /// </summary>
        private VisualizationInfo visualizationInfo;

        /// <summary>
        /// A change re-measures the grid panel; the constructor seeds it with the rounded current
        /// time and the slider later sets it truncated to the whole hour.
        /// </summary>
        public static readonly DependencyProperty VisiblePeriodStartProperty = DependencyProperty.Register(
            "VisiblePeriodStart", typeof(DateTime), typeof(Timeline),
            new PropertyMetadata(default(DateTime), OnVisiblePeriodStartPropertyChanged));

        /// <summary>
        /// Defaults to 50 and has no change callback, so nothing in this class re-measures on a
        /// change.
        /// </summary>
        public static readonly DependencyProperty GridColumnWidthProperty = DependencyProperty.Register(
            "GridColumnWidth", typeof(double), typeof(Timeline), new PropertyMetadata(50.0));

        /// <summary>
        /// Defaults to 1; a change re-measures only the grid panel, which reads it during its own
        /// measure.
        /// </summary>
        public static readonly DependencyProperty ScaleFactorProperty = DependencyProperty.Register(
            "ScaleFactor", typeof(double), typeof(Timeline),
            new PropertyMetadata(1d, OnScaleFactorPropertyChanged));

        /// <summary>
        /// Takes precedence over SelectionPeriod when SetSliderAnchorDate picks the period to
        /// centre on.
        /// </summary>
        public static readonly DependencyProperty HighlightPeriodProperty = DependencyProperty.Register(
            "HighlightPeriod", typeof(Occurrence2), typeof(Timeline),
            new PropertyMetadata(null, OnHighlightPeriodPropertyChanged));

        /// <summary>
        /// Has no change callback; panels read it on their own schedule.
        /// </summary>
        public static readonly DependencyProperty HighlightedOccurrencesProperty = DependencyProperty.Register(
            "HighlightedOccurrences", typeof(IEnumerable<Occurrence2>), typeof(Timeline),
            new PropertyMetadata(null));

        /// <summary>
        /// One hour by default; a change rebuilds the DateService, so every interval count and
        /// rounding uses the new cell length.
        /// </summary>
        public static readonly DependencyProperty GridCellTimeSpanProperty = DependencyProperty.Register(
            "GridCellTimeSpan", typeof(TimeSpan), typeof(Timeline),
            new PropertyMetadata(TimeSpan.FromHours(1), OnGridCellTimeSpanPropertyChanged)
        );

        /// <summary>
        /// The default is the CultureInfo.CurrentCulture captured once when this static field is
        /// initialised, not the culture current when an instance is created.
        /// </summary>
        public static readonly DependencyProperty CultureProperty = DependencyProperty.Register(
            "Culture", typeof(CultureInfo), typeof(Timeline),
            new PropertyMetadata(CultureInfo.CurrentCulture, OnCulturePropertyChanged));

        /// <summary>
        /// Start and end of the working day, 8:00 and 18:00 by default, passed to the DateService
        /// together with GridCellTimeSpan and IncludeWeekends.
        /// </summary>
        public static readonly DependencyProperty DayStartTimeProperty = DependencyProperty.Register(
            "DayStartTime", typeof(TimeSpan), typeof(Timeline),
            new PropertyMetadata(TimeSpan.FromHours(8), OnDayStartTimePropertyChanged));

        public static readonly DependencyProperty DayEndTimeProperty = DependencyProperty.Register(
            "DayEndTime", typeof(TimeSpan), typeof(Timeline),
            new PropertyMetadata(TimeSpan.FromHours(18), OnDayEndTimePropertyChanged));

        /// <summary>
        /// Defaults to false; like the day times it only takes effect through a rebuilt
        /// DateService.
        /// </summary>
        public static readonly DependencyProperty IncludeWeekendsProperty = DependencyProperty.Register(
            "IncludeWeekends", typeof(bool), typeof(Timeline),
            new PropertyMetadata(false, OnIncludeWeekendsPropertyChanged));

        /// <summary>
        /// Layout and render flags make the control and its parent re-measure, re-arrange and
        /// redraw on every change, in addition to the slider handling in OnSelectionPeriodChanged.
        /// </summary>
        public static readonly DependencyProperty SelectionPeriodProperty = DependencyProperty.Register(
            "SelectionPeriod", typeof(Occurrence2), typeof(Timeline),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange |
                FrameworkPropertyMetadataOptions.AffectsRender,
                OnSelectionPeriodChanged
            )
        );

        /// <summary>
        /// Written by the VisualizationInfo setter with that info's DateTimePeriod, so bindings can
        /// read the range currently laid out.
        /// </summary>
        public static readonly DependencyProperty VisibleRangeProperty = DependencyProperty.Register(
            "VisibleRange", typeof(DateTimePeriod), typeof(Timeline),
            new FrameworkPropertyMetadata()
        );

        /// <summary>
        /// No change callback; the layout flags alone make a new collection re-measure and redraw
        /// the control and its parent.
        /// </summary>
        public static readonly DependencyProperty OccurrencesProperty = DependencyProperty.Register(
            "Occurrences", typeof(IEnumerable<Occurrence2>), typeof(Timeline),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange |
                FrameworkPropertyMetadataOptions.AffectsRender)
        );

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(Timeline), new PropertyMetadata(false)
        );

        /// <summary>
        /// A new list re-measures every registered panel and each realised row's TimelineItemPanel.
        /// </summary>
        public static readonly DependencyProperty TimelinePeriodsProperty = DependencyProperty.Register(
            "TimelinePeriods", typeof(IReadOnlyList<ITimelineAccountData>), typeof(Timeline),
            new PropertyMetadata(null, OnTimelinePeriodsPropertyChanged)
        );

        /// <summary>
        /// Assigning a command also attempts the first refresh, because it may be the last missing
        /// precondition.
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty = DependencyProperty.Register(
            "RefreshCommand", typeof(ICommand), typeof(Timeline), new PropertyMetadata(null, OnRefreshPropertyChanged)
        );

        /// <summary>
        /// Exposes the snap helper created with the control to internal callers.
        /// </summary>
        internal DevicePixelSnap DevicePixelSnap => this.devicePixelSnapSource.DevicePixelSnap;

        /// <summary>
        /// EnsureInitialRefresh leaves the flag false when slider or VisualizationInfo is still
        /// missing, so a later trigger retries.
        /// </summary>
        private static void OnRefreshPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Timeline timeline)
            {
                timeline.EnsureInitialRefresh();
            }
        }

        /// <summary>
        /// Replaced with a new instance by InitializeDateService on each working-day or cell-span
        /// change, so callers should not keep an old reference.
        /// </summary>
        internal DateService DateService { get; private set; }

        public DateTime VisiblePeriodStart
        {
            get
            {
                return (DateTime)this.GetValue(VisiblePeriodStartProperty);
            }
            set
            {
                this.SetValue(VisiblePeriodStartProperty, value);
            }
        }

        public double GridColumnWidth
        {
            get
            {
                return (double)this.GetValue(GridColumnWidthProperty);
            }
            set
            {
                this.SetValue(GridColumnWidthProperty, value);
            }
        }

        public double ScaleFactor
        {
            get
            {
                return (double)this.GetValue(ScaleFactorProperty);
            }
            set
            {
                this.SetValue(ScaleFactorProperty, value);
            }
        }

        public Occurrence2 HighlightPeriod
        {
            get
            {
                return (Occurrence2)this.GetValue(HighlightPeriodProperty);
            }
            set
            {
                this.SetValue(HighlightPeriodProperty, value);
            }
        }

        public IEnumerable<Occurrence2> HighlightedOccurrences
        {
            get
            {
                return (IEnumerable<Occurrence2>)this.GetValue(HighlightedOccurrencesProperty);
            }
            set
            {
                this.SetValue(HighlightedOccurrencesProperty, value);
            }
        }

        public TimeSpan GridCellTimeSpan
        {
            get { return (TimeSpan)this.GetValue(GridCellTimeSpanProperty); }
            set { this.SetValue(GridCellTimeSpanProperty, value); }
        }

        public CultureInfo Culture
        {
            get { return (CultureInfo)this.GetValue(CultureProperty); }
            set { this.SetValue(CultureProperty, value); }
        }

        public TimeSpan DayStartTime
        {
            get { return (TimeSpan)this.GetValue(DayStartTimeProperty); }
            set { this.SetValue(DayStartTimeProperty, value); }
        }

        public TimeSpan DayEndTime
        {
            get { return (TimeSpan)this.GetValue(DayEndTimeProperty); }
            set { this.SetValue(DayEndTimeProperty, value); }
        }

        public bool IncludeWeekends
        {
            get { return (bool)this.GetValue(IncludeWeekendsProperty); }
            set { this.SetValue(IncludeWeekendsProperty, value); }
        }

        public Occurrence2 SelectionPeriod
        {
            get { return (Occurrence2)this.GetValue(SelectionPeriodProperty); }
            set { this.SetValue(SelectionPeriodProperty, value); }
        }

        public DateTimePeriod VisibleRange
        {
            get { return (DateTimePeriod)this.GetValue(VisibleRangeProperty); }
            set { this.SetValue(VisibleRangeProperty, value); }
        }

        public IEnumerable<Occurrence2> Occurrences
        {
            get { return (IEnumerable<Occurrence2>)this.GetValue(OccurrencesProperty); }
            set { this.SetValue(OccurrencesProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)this.GetValue(IsReadOnlyProperty); }
            set { this.SetValue(IsReadOnlyProperty, value); }
        }

        public IReadOnlyList<ITimelineAccountData> TimelinePeriods
        {
            get { return (IReadOnlyList<ITimelineAccountData>)this.GetValue(TimelinePeriodsProperty); }
            set { this.SetValue(TimelinePeriodsProperty, value); }
        }

        public ICommand RefreshCommand
        {
            get { return (ICommand)this.GetValue(RefreshCommandProperty); }
            set { this.SetValue(RefreshCommandProperty, value); }
        }

        /// <summary>
        /// Only the 24-hour flag is recomputed here; no panel is invalidated, so labels change when
        /// they are next formatted.
        /// </summary>
        private static void OnCulturePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Timeline timeline)
            {
                timeline.InitializeFormats();
            }
        }

        /// <summary>
        /// Period data affects the grid, every row, the selection, the current time, labels and
        /// separators, so all are invalidated.
        /// </summary>
        private static void OnTimelinePeriodsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Timeline timeline)
            {
                timeline.InvalidateTimelinePanels();
            }
        }

        /// <summary>
        /// Day end, day start, weekend and cell-span changes all go through InitializeDateService,
        /// which also re-anchors the slider.
        /// </summary>
        private static void OnDayEndTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Timeline timeline)
            {
                timeline.InitializeDateService();
            }
        }

        private static void OnDayStartTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Timeline timeline)
            {
                timeline.InitializeDateService();
            }
        }

        private static void OnIncludeWeekendsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Timeline timeline)
            {
                timeline.InitializeDateService();
            }
        }

        /// <summary>
        /// Re-anchoring needs VisualizationInfo and the slider because SetSliderAnchorDate
        /// dereferences the slider; it reuses the cell count last stored in cellNumbers.
        /// </summary>
        private static void OnHighlightPeriodPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Timeline timeline)
            {
                if (timeline.VisualizationInfo != null && timeline.slider != null)
                {
                    timeline.SetSliderAnchorDate(timeline.cellNumbers);
                }

                timeline.CurrentTimePanel?.InvalidateMeasure();
            }
        }

        /// <summary>
        /// A zoom change only re-measures the grid panel.
        /// </summary>
        private static void OnScaleFactorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Timeline timeline)
            {
                timeline.TimelineGridPanel?.InvalidateMeasure();
            }
        }

        private static void OnGridCellTimeSpanPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Timeline timeline)
            {
                timeline.InitializeDateService();
            }
        }

        private static void OnVisiblePeriodStartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Timeline timeline)
            {
                timeline.TimelineGridPanel?.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Cells in the period minus visible cells, halved, with integer division truncating toward
        /// zero; for a period of 2 intervals in a view of 10 cells this gives (2 - 10) / 2 = -4, so
        /// anchoring 4 cells before the start centres the period. A period of 3 gives -7 / 2 = -3.
        /// </summary>
        private long GetCenterVisualizationInterval(DateTime start, DateTime end)
        {
            return (this.DateService.GetIntervalAtDate(start, end) - this.cellNumbers) / 2;
        }

        /// <summary>
        /// Acts only when VisualizationInfo exists and the new selection is not null, so clearing
        /// the selection leaves the slider where it is.
        /// </summary>
        private static void OnSelectionPeriodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Timeline timeline && timeline.visualizationInfo != null && timeline.SelectionPeriod != null)
            {
                // The first selection since none was set anchors the slider around it before the
                // range check.
                if (e.OldValue == null)
                {
                    timeline.SetSliderAnchorDate(timeline.cellNumbers);
                }

                // This runs before the bounds check below, which reads visualizationInfo.
                timeline.TimelineGridPanel.CalculateVisualizationInfo();
                DateTime newStart = timeline.SelectionPeriod.Start;
                DateTime newEnd = timeline.SelectionPeriod.End;
                // A selection lying fully inside the visualised period leaves the slider
                // untouched; either end falling outside it moves the slider.
                if (newStart < timeline.visualizationInfo.DateTimePeriod.Start ||
                    newEnd > timeline.visualizationInfo.DateTimePeriod.End)
                {
                    // Slider position in DateService intervals, counted from the slider's start
                    // date to the selection start.
                    long visualizationInterval =
                        timeline.DateService.GetIntervalAtDate(timeline.slider.StartDate,
                            timeline.SelectionPeriod.Start);

                    // An anchor still at default(DateTime) gets no centring offset; otherwise with
                    // 30 intervals to the start and an offset of -4 the target value becomes 26.
                    if (timeline.slider.AnchorDate != default(DateTime))
                    {
                        //the virtual panels start with negative index, so we need to use this positive offset for correct visualization
                        visualizationInterval +=
                            timeline.GetCenterVisualizationInterval(timeline.SelectionPeriod.Start,
                                timeline.SelectionPeriod.End);
                    }

                    // The bounds are strict, so a value equal to Minimum or Maximum takes the
                    // re-anchor branch instead.
                    if (visualizationInterval > timeline.slider.Minimum &&
                        visualizationInterval < timeline.slider.Maximum)
                    {
                        // Value is set before scrolling to it, then the slider is asked to fit the
                        // value back into its range.
                        timeline.slider.Value = visualizationInterval;
                        timeline.slider.ScrollToValue(visualizationInterval);
                        timeline.slider.TryFitValueInRange();
                    }
                    else
                    {
                        // Outside the slider's range the interval is converted back to a date from
                        // the slider start, and that date becomes the new centred anchor.
                        DateTime n =
                            timeline.DateService.GetValueAtInterval(timeline.slider.StartDate, visualizationInterval);
                        timeline.slider.AnchorDate = n;
                        timeline.slider.ScrollToCenter();
                    }
                }

                // A first selection can supply what the initial refresh was waiting for, so it is
                // retried here.
                timeline.EnsureInitialRefresh();
            }
        }

        /// <summary>
        /// Lets XAML create the control without arguments; the logger comes from the
        /// CommonServiceLocator current locator, which must be configured first.
        /// </summary>
        public Timeline() : this(ServiceLocator.Current.GetInstance<ILogger>())
        {
        }

        public Timeline(ILogger logger)
        {
            // DateService must exist before VisiblePeriodStart is rounded below; panels and slider
            // are still null, so the invalidation and anchoring inside InitializeDateService do
            // nothing here.
            this.InitializeDateService();
            this.InitializeFormats();
            // Starts the view at the current time, rounded by the new DateService.
            this.VisiblePeriodStart = this.DateService.RoundDateInterval(DateTime.Now, true);

            this.logger = logger;
            // Template, item template and styles are set last, after the date state they display
            // is ready.
            this.BuildTemplate();
        }

        /// <summary>
        /// The timeline's own look, built here as the schedule view builds its own: the hour and day labels on top;
        /// under them the grid, the day separators, the attendees' rows (a TimelineItemPanel for each item, on the
        /// items' VirtualizingStackPanel), the selection and the current time; the slider at the bottom. Each part
        /// registers on the timeline. The styles draw the separators, labels and periods, which draw nothing of their own.
        /// </summary>
        private void BuildTemplate()
        {
            // Three rows: a 40-pixel header, the auto-height item rows, and the auto-height
            // slider; parts with row 0 and span 2 cover both header and rows.
            var root = new FrameworkElementFactory(typeof(Grid));
            foreach (var height in new[] { new GridLength(40), GridLength.Auto, GridLength.Auto })
            {
                var row = new FrameworkElementFactory(typeof(RowDefinition));
                row.SetValue(RowDefinition.HeightProperty, height);
                root.AppendChild(row);
            }

            // Children with equal ZIndex draw in the order added, so grid and day separators sit
            // behind the labels, rows and selection, and the current-time line is drawn on top.
            root.AppendChild(Part(typeof(TimelineGridPanel), 0, 2));
            root.AppendChild(Part(typeof(DaySeparatorPanel), 0, 2));
            root.AppendChild(Part(typeof(TimeIndicatorsPanel), 0, 1));
            var items = new FrameworkElementFactory(typeof(ItemsPresenter));
            items.SetValue(Grid.RowProperty, 1);
            root.AppendChild(items);
            root.AppendChild(Part(typeof(TimelineSelectionPanel), 1, 1));
            root.AppendChild(Part(typeof(TimelineCurrentTimePanel), 0, 2));
            // The slider alone occupies the bottom row.
            var slider = Part(typeof(TimelineSlider), 2, 1);
            slider.SetValue(ScrollBar.OrientationProperty, Orientation.Horizontal);
            root.AppendChild(slider);
            // Assigned per instance; a style that sets Template would replace this whole visual
            // tree and its registered parts.
            this.Template = new ControlTemplate(typeof(Timeline)) { VisualTree = root };

            // The items panel is flagged like the template parts, so RegisterChild receives the
            // VirtualizingStackPanel whose children InvalidateTimelinePanels walks.
            var itemsPanel = new FrameworkElementFactory(typeof(VirtualizingStackPanel));
            itemsPanel.SetValue(RegisterOnTimelineControl.IsEnabledProperty, true);
            this.ItemsPanel = new ItemsPanelTemplate(itemsPanel);
            // Each item is drawn as a 24-pixel-high TimelineItemPanel; the template has no
            // bindings, so the panel simply receives the item as its DataContext.
            var itemPanel = new FrameworkElementFactory(typeof(TimelineItemPanel));
            itemPanel.SetValue(HeightProperty, 24d);
            this.ItemTemplate = new DataTemplate { VisualTree = itemPanel };

            // Keyed by type with no explicit key, so each style applies implicitly to every
            // element of that type inside the timeline.
            this.Resources.Add(typeof(GridSeparator), StyleOf<GridSeparator>(new Setter(Border.BackgroundProperty, Brushes.LightGray)));
            this.Resources.Add(typeof(DaySeparator), StyleOf<DaySeparator>(new Setter(Border.BackgroundProperty, Brushes.Gray)));
            this.Resources.Add(typeof(CurrentTimeBorder), StyleOf<CurrentTimeBorder>(new Setter(Border.BackgroundProperty, Brushes.Red)));
            this.Resources.Add(typeof(HourIndicator), StyleOf<HourIndicator>(new Setter(TemplateProperty, TextTemplate(typeof(HourIndicator)))));
            this.Resources.Add(typeof(DayIndicator), StyleOf<DayIndicator>(new Setter(TemplateProperty, TextTemplate(typeof(DayIndicator)))));

            // A period's colour: the selection's (a plain DateTimePeriod) unless it is an attendee's period of a given type.
            var period = new FrameworkElementFactory(typeof(Border));
            // Binding to the templated parent's Background lets the style setter and the triggers
            // below decide the colour.
            period.SetBinding(Border.BackgroundProperty, new Binding(nameof(Background)) { RelativeSource = RelativeSource.TemplatedParent });
            // The default fill is translucent blue with alpha 0x40 of 0xFF, about a quarter
            // opaque.
            var periodStyle = StyleOf<DateTimePeriodControl>(
                new Setter(BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x40, 0x1E, 0x90, 0xFF))),
                new Setter(TemplateProperty, new ControlTemplate(typeof(DateTimePeriodControl)) { VisualTree = period }));
            var periodBrushes = new Dictionary<TimelinePeriodType, Brush>
            {
                [TimelinePeriodType.Free] = Brushes.Transparent,
                [TimelinePeriodType.Busy] = Brushes.SteelBlue,
                [TimelinePeriodType.Tentative] = Brushes.LightSteelBlue,
                [TimelinePeriodType.OutOfOffice] = Brushes.MediumPurple,
                [TimelinePeriodType.NoInformation] = Brushes.Gainsboro,
            };
            // Each DataTrigger compares the period's PeriodType with one key; at most one can
            // match, and when none matches the translucent default stays.
            foreach (var periodBrush in periodBrushes)
            {
                var trigger = new DataTrigger { Binding = new Binding(nameof(TimelinePeriod.PeriodType)), Value = periodBrush.Key };
                trigger.Setters.Add(new Setter(BackgroundProperty, periodBrush.Value));
                periodStyle.Triggers.Add(trigger);
            }

            this.Resources.Add(typeof(DateTimePeriodControl), periodStyle);
        }

        /// <summary>
        /// Creates a template part flagged for registration and placed at the given grid row and
        /// row span.
        /// </summary>
        private static FrameworkElementFactory Part(Type type, int row, int rowSpan)
        {
            var part = new FrameworkElementFactory(type);
            part.SetValue(RegisterOnTimelineControl.IsEnabledProperty, true);
            part.SetValue(Grid.RowProperty, row);
            part.SetValue(Grid.RowSpanProperty, rowSpan);
            return part;
        }

        /// <summary>
        /// An hour's or day's label: the text of its TimeIndicatorDataContext.
        /// </summary>
        private static ControlTemplate TextTemplate(Type targetType)
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(TimeIndicatorDataContext.Value)));
            return new ControlTemplate(targetType) { VisualTree = text };
        }

        /// <summary>
        /// Builds a style for T from the setters in order; its key comes from the Resources.Add
        /// call.
        /// </summary>
        private static Style StyleOf<T>(params Setter[] setters)
        {
            var style = new Style(typeof(T));
            foreach (var setter in setters)
            {
                style.Setters.Add(setter);
            }

            return style;
        }

        /// <summary>
        /// Any capital H in the short time pattern counts as 24-hour, so "HH:mm" gives true and
        /// "h:mm tt" gives false.
        /// </summary>
        private void InitializeFormats()
        {
            this.isTime24hFormat = this.Culture.DateTimeFormat.ShortTimePattern.Contains("H");
        }

        /// <summary>
        /// Rebuilds the DateService from the four settings, re-rounds VisiblePeriodStart to the new
        /// cells, re-measures the grid, discards existing hour and day labels and re-anchors the
        /// slider with the last stored cell count.
        /// </summary>
        private void InitializeDateService()
        {
            this.DateService = new DateService(this.DayStartTime, this.DayEndTime, this.GridCellTimeSpan,
                this.IncludeWeekends);
            this.VisiblePeriodStart =
                this.DateService.RoundDateInterval(this.VisiblePeriodStart, true);

            this.TimelineGridPanel?.InvalidateMeasure();

            this.TimeIndicatorsPanel?.Children.Clear();

            if (this.slider != null)
            {
                this.SetSliderAnchorDate(this.cellNumbers);
            }
        }

        /// <summary>
        /// Stores the cell count for later re-anchoring even when there is no period to centre on;
        /// with a highlight or selection it anchors the slider GetCenterVisualizationInterval cells
        /// from the period start, then scrolls to centre.
        /// </summary>
        private void SetSliderAnchorDate(long cellNumbers)
        {
            this.cellNumbers = cellNumbers;
            Occurrence2 visiblePeriod = this.HighlightPeriod ?? this.SelectionPeriod;

            if (visiblePeriod != null)
            {
                // The period's start and Duration are used rather than its End; visiblePeriod
                // being non-null guarantees one of the two periods exists.
                DateTime start = this.HighlightPeriod?.Start ?? this.SelectionPeriod.Start;
                DateTime end = start +
                               (this.HighlightPeriod?.Duration ?? this.SelectionPeriod.Duration);

                long visualizationInterval = this.GetCenterVisualizationInterval(start, end);
                DateTime anchorDate = this.DateService.GetValueAtInterval(start, visualizationInterval);

                //always update start date, because it leads to adding/removing panels in RecycledItemsPanel and removing from LogicalTree
                //(items which hold the occurrences presenters, which react to mouse events)
                if (this.slider.AnchorDate == anchorDate)
                {
                    this.slider.UpdateStartDate();
                }
                else
                {
                    this.slider.AnchorDate = anchorDate;
                }

                this.slider.ScrollToCenter();
            }
        }

        /// <summary>
        /// In 24-hour cultures the bare hour is shown, so 14:00 gives "14"; the % makes the single
        /// letter a custom specifier rather than a standard format.
        /// </summary>
        internal string FormatHour(DateTime dateTime)
        {
            if (this.isTime24hFormat)
            {
                return dateTime.ToString("%H");
            }

            // Show the formatted am/pm hour if it is the start or end of the day or the hour is equal to 0 in the 12 hour format
            return dateTime.Hour % 12 == 0 || dateTime.Hour == this.DateService.WorkdayStart.Hours ||
                   dateTime.Hour == this.DateService.LastIntervalTimeOfDay.Hours
                ? dateTime.ToString("%h tt", this.Culture)
                : dateTime.ToString("%h");
        }

        internal string FormatDateLong(DateTime dateTime)
        {
            return dateTime.ToString(this.Culture.DateTimeFormat.LongDatePattern, this.Culture);
        }

        /// <summary>
        /// The abbreviated day name is prepended unless the pattern already contains "ddd", which
        /// also covers patterns with the full "dddd" day name.
        /// </summary>
        internal string FormatDateShort(DateTime dateTime)
        {
            string dateFormat = this.Culture.DateTimeFormat.ShortDatePattern;

            if (!dateFormat.Contains("ddd"))
            {
                dateFormat = "ddd " + dateFormat;
            }

            return dateTime.ToString(dateFormat, this.Culture);
        }

        internal string FormatDateShortest(DateTime dateTime)
        {
            // Two-digit day and month joined by the culture's date separator, so a "." separator
            // produces the pattern "dd.MM".
            string dateFormat = "dd" + this.Culture.DateTimeFormat.DateSeparator + "MM";
            return dateTime.ToString(dateFormat, this.Culture);
        }

        /// <summary>
        /// Drops minutes and seconds, so a slider offset at 9:45 sets VisiblePeriodStart to 9:00.
        /// </summary>
        private void Slider_TimeOffsetChange(object sender, DateTime e)
        {
            this.VisiblePeriodStart = new DateTime(e.Year, e.Month, e.Day, e.Hour, 0, 0);
        }

        /// <summary>
        /// Anchors only while the slider's anchor is still default(DateTime); later cell counts are
        /// ignored here, and the slider must already be registered.
        /// </summary>
        internal void InitializeVisibleArea(long cellNumbers)
        {
            if (this.slider.AnchorDate.Ticks == 0)
            {
                this.SetSliderAnchorDate(cellNumbers);
            }
        }

        /// <summary>
        /// Skips panels not yet registered; a VirtualizingStackPanel's Children holds only realised
        /// containers, so only visible rows are re-measured.
        /// </summary>
        private void InvalidateTimelinePanels()
        {
            this.TimelineGridPanel?.InvalidateMeasure();

            if (this.VirtualizingStackPanel != null)
            {
                foreach (UIElement stackChild in
                         this.VirtualizingStackPanel.Children.OfType<UIElement>())
                {
                    (stackChild.FindChildByType<TimelineItemPanel>())?.InvalidateMeasure();
                }
            }

            this.SelectionPanel?.InvalidateMeasure();
            this.CurrentTimePanel?.InvalidateMeasure();

            this.TimeIndicatorsPanel?.InvalidateMeasure();
            this.DaySeparatorPanel?.InvalidateMeasure();
        }

        /// <summary>
        /// The first matching type wins and unlisted types are ignored; each registration replaces
        /// the previous reference, and buttons and slider first lose their old handlers so a
        /// re-applied template does not subscribe twice.
        /// </summary>
        internal void RegisterChild(DependencyObject dependencyObject)
        {
            if (dependencyObject is VirtualizingStackPanel virtualizingStackPanel)
            {
                this.VirtualizingStackPanel = virtualizingStackPanel;
            }
            else if (dependencyObject is TimelineGridPanel timelineGridPanel)
            {
                this.TimelineGridPanel = timelineGridPanel;
            }
            else if (dependencyObject is TimelineSelectionPanel timelineSelectionPanel)
            {
                this.SelectionPanel = timelineSelectionPanel;
            }
            else if (dependencyObject is TimelineCurrentTimePanel timelineCurrentTimePanel)
            {
                this.CurrentTimePanel = timelineCurrentTimePanel;
            }
            else if (dependencyObject is DaySeparatorPanel daySeparatorPanel)
            {
                this.DaySeparatorPanel = daySeparatorPanel;
            }
            else if (dependencyObject is TimeIndicatorsPanel timeIndicatorsPanel)
            {
                this.TimeIndicatorsPanel = timeIndicatorsPanel;
            }
            else if (dependencyObject is RepeatButton repeatButton)
            {
                // Buttons are matched by name, and any other RepeatButton name throws.
                if (repeatButton.Name == "PART_ScrollLeftButton")
                {
                    if (this.ScrollLeftButton != null)
                    {
                        this.ScrollLeftButton.Click -= this.ScrollLeftButton_Click;
                        this.ScrollLeftButton.PreviewMouseLeftButtonUp -= this.ScrollButton_PreviewMouseLeftButtonUp;
                    }

                    this.ScrollLeftButton = repeatButton;
                    this.ScrollLeftButton.Click += this.ScrollLeftButton_Click;
                    this.ScrollLeftButton.PreviewMouseLeftButtonUp += this.ScrollButton_PreviewMouseLeftButtonUp;
                }
                else if (repeatButton.Name == "PART_ScrollRightButton")
                {
                    if (this.ScrollRightButton != null)
                    {
                        this.ScrollRightButton.Click -= this.ScrollRightButton_Click;
                        this.ScrollRightButton.PreviewMouseLeftButtonUp -= this.ScrollButton_PreviewMouseLeftButtonUp;
                    }

                    this.ScrollRightButton = repeatButton;
                    this.ScrollRightButton.Click += this.ScrollRightButton_Click;
                    this.ScrollRightButton.PreviewMouseLeftButtonUp += this.ScrollButton_PreviewMouseLeftButtonUp;

                }
                else
                {
                    throw new InvalidOperationException("Unrecognized button");
                }
            }
            else if (dependencyObject is TimelineSlider timelineSlider)
            {
                // The previous slider's handlers are removed so only the current slider drives
                // VisiblePeriodStart and refreshes.
                if (this.slider != null)
                {
                    this.slider.TimeOffsetChange -= this.Slider_TimeOffsetChange;
                    this.slider.ValueFitInRange -= this.Slider_ValueFitInRange;
                }

                this.slider = timelineSlider;
                timelineSlider.TimeOffsetChange += this.Slider_TimeOffsetChange;
                timelineSlider.ValueFitInRange += Slider_ValueFitInRange;
            }
        }

        /// <summary>
        /// Refreshes on every fit, not only the first time, so scrolling loads periods for the new
        /// range.
        /// </summary>
        private void Slider_ValueFitInRange(object sender, EventArgs e)
        {
            TryRefreshTimelinePeriods();
        }


        /// <summary>
        /// A RepeatButton raises Click repeatedly while held, so the value is fitted into range
        /// once, on release.
        /// </summary>
        private void ScrollButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.slider.TryFitValueInRange();
        }

        /// <summary>
        /// The right button steps forward and the left button steps back, one ScrollToNext or
        /// ScrollToPrevious per Click.
        /// </summary>
        private void ScrollRightButton_Click(object sender, RoutedEventArgs e)
        {
            this.slider.ScrollToNext();
        }

        private void ScrollLeftButton_Click(object sender, RoutedEventArgs e)
        {
            this.slider.ScrollToPrevious();
        }

        /// <summary>
        /// The flag becomes true only when the command actually ran, so each trigger retries until
        /// slider, VisualizationInfo and command all exist.
        /// </summary>
        private void EnsureInitialRefresh()
        {
            if (this.initiallyRefreshed == false)
            {
                this.initiallyRefreshed = this.TryRefreshTimelinePeriods();
            }
        }

        /// <summary>
        /// Returns true only after executing the command; the requested period is widened by one
        /// interval on each side, so 8:00–18:00 with a one-hour Interval requests 7:00–19:00.
        /// </summary>
        private bool TryRefreshTimelinePeriods()
        {
            bool isValid = false;

            if (this.slider != null &&
                this.visualizationInfo != null &&
                this.RefreshCommand != null)
            {
                DateTime start =
                    this.visualizationInfo.DateTimePeriod.Start - this.visualizationInfo.DateTimePeriod.Interval;
                DateTime end =
                    this.visualizationInfo.DateTimePeriod.End + this.visualizationInfo.DateTimePeriod.Interval;
                var dateTimePeriod = new DateTimePeriod(start, end);
                this.RefreshCommand.Execute(dateTimePeriod);
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// Template parts assigned only by RegisterChild; each stays null until its part registers,
        /// which is why callers use null checks.
        /// </summary>
        private TimelineGridPanel TimelineGridPanel { get; set; }

        private TimelineSelectionPanel SelectionPanel { get; set; }

        private TimelineCurrentTimePanel CurrentTimePanel { get; set; }

        private VirtualizingStackPanel VirtualizingStackPanel { get; set; }

        private DaySeparatorPanel DaySeparatorPanel { get; set; }

        private TimeIndicatorsPanel TimeIndicatorsPanel { get; set; }

        private RepeatButton ScrollLeftButton { get; set; }

        private RepeatButton ScrollRightButton { get; set; }

        /// <summary>
        /// Set from outside this class; the setter mirrors the new period into VisibleRange and
        /// re-measures every panel.
        /// </summary>
        internal VisualizationInfo VisualizationInfo
        {
            get
            {
                return this.visualizationInfo;
            }
            set
            {
                var oldValue = this.visualizationInfo;
                // VisibleRange is written only when the value differs, and becomes null when the
                // value is null.
                if (this.visualizationInfo != value)
                {
                    this.VisibleRange = value?.DateTimePeriod;
                }

                this.visualizationInfo = value;
                // Invalidation runs even when the same instance is assigned again.
                this.InvalidateTimelinePanels();

                // Note: The first time value.DateTimePeriod is required
                // It is possible that at this point there is no proper timeline period arrangement
                if (oldValue == null && value != null)
                {
                    // Only the change from null to a value attempts the first refresh; later
                    // replacements rely on the slider's refreshes.
                    this.EnsureInitialRefresh();
                }
            }
        }
    }

    /// <summary>
    /// A Border type of its own, so the implicit red style added in BuildTemplate applies to the
    /// current-time line and to no other Border.
    /// </summary>
    public class CurrentTimeBorder : Border
    {
        public CurrentTimeBorder()
        {
        }
    }
}
