using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// The calendar's schedule view: shows Items in the days view (ViewType.DayView: a time grid of
    /// DaysView days under a header for all-day occurrences) or in the months view
    /// (ViewType.MonthView: whole weeks from MonthsView.FirstVisibleDay). It keeps the selected
    /// period and occurrences, and announces what the user does to occurrences through its routed
    /// events. The panels are built from the view's own containers, shared between them.
    /// </summary>
    public class ScheduleView : Decorator, ISelectedItemsSource, ISelectedPeriodSource, IOccurrenceIdGenerator
    {
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(nameof(Items), typeof(ObservableCollection<Occurrence>), typeof(ScheduleView),
            new PropertyMetadata(null, (d, e) => ((ScheduleView)d).OnItemsChanged()));

        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(ObservableCollection<Occurrence>), typeof(ScheduleView),
            new PropertyMetadata(null, (d, e) => ((ScheduleView)d).selectedItemsRelay.Source = (INotifyCollectionChanged)e.NewValue));

        public static readonly DependencyProperty SelectedPeriodProperty = DependencyProperty.Register(nameof(SelectedPeriod), typeof(DateTimeSpan), typeof(ScheduleView),
            new FrameworkPropertyMetadata(DateTimeSpan.Null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ScheduleView)d).SelectedPeriodChanged?.Invoke(d, EventArgs.Empty)));

        public static readonly DependencyProperty IsSelectionVisibleProperty = DependencyProperty.Register(nameof(IsSelectionVisible), typeof(bool), typeof(ScheduleView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ViewTypeProperty = DependencyProperty.Register(nameof(ViewType), typeof(ViewType), typeof(ScheduleView),
            new PropertyMetadata(ViewType.DayView, (d, e) => ((ScheduleView)d).CreateViewPanel()));

        public static readonly DependencyProperty NewOccurrencePlaceholderProperty = DependencyProperty.Register(nameof(NewOccurrencePlaceholder), typeof(Occurrence), typeof(ScheduleView));

        public static readonly DependencyProperty WorkShiftDefinitionProperty = DaysViewInternalProperties.WorkShiftDefinitionProperty.AddOwner(typeof(ScheduleView));

        /// <summary>
        /// The days that the days view shows as its columns, inherited by its panels.
        /// </summary>
        public static readonly DependencyProperty DaysProperty = DaysViewInternalProperties.DaysProperty.AddOwner(typeof(ScheduleView));

        public static readonly DependencyProperty DaysViewGoToPreviousPeriodCommandProperty = DependencyProperty.Register(nameof(DaysViewGoToPreviousPeriodCommand), typeof(ICommand), typeof(ScheduleView));

        public static readonly DependencyProperty DaysViewGoToNextPeriodCommandProperty = DependencyProperty.Register(nameof(DaysViewGoToNextPeriodCommand), typeof(ICommand), typeof(ScheduleView));

        public static readonly RoutedEvent OccurrenceSelectionChangedEvent = Register(nameof(OccurrenceSelectionChangedEvent));
        public static readonly RoutedEvent OccurrenceCreatedEvent = Register(nameof(OccurrenceCreatedEvent));
        public static readonly RoutedEvent OccurrenceEditedEvent = Register(nameof(OccurrenceEditedEvent));
        public static readonly RoutedEvent OccurrenceEditingEvent = Register(nameof(OccurrenceEditingEvent));
        public static readonly RoutedEvent InlineOccurrenceCreatingEvent = Register(nameof(InlineOccurrenceCreatingEvent));
        public static readonly RoutedEvent ExpanderContainerOpenedEvent = Register(nameof(ExpanderContainerOpenedEvent));
        public static readonly RoutedEvent MonthViewDayTextClickedEvent = Register(nameof(MonthViewDayTextClickedEvent));
        public static readonly RoutedEvent OccurrenceToolTipOpeningEvent = Register(nameof(OccurrenceToolTipOpeningEvent));
        public static readonly RoutedEvent OccurrenceToolTipClosingEvent = Register(nameof(OccurrenceToolTipClosingEvent));

        private static RoutedEvent Register(string name)
        {
            return EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ScheduleView));
        }

        private readonly DevicePixelSnapSource devicePixelSnapSource = new DevicePixelSnapSource();
        private readonly CollectionChangedRelay itemsRelay = new CollectionChangedRelay();
        private readonly CollectionChangedRelay selectedItemsRelay = new CollectionChangedRelay();
        private readonly ItemContainerGenerator<int, Border>.DetachedItemContainerCollection verticalLinesContainers = new();
        private readonly ItemContainerGenerator<int, Border>.DetachedItemContainerCollection horizontalLinesContainers = new();
        private readonly ItemContainerGenerator<DayOfWeekItem, DayOfWeekLabelContainer>.DetachedItemContainerCollection dayOfWeekContainers = new();
        private readonly ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection selectionContainers = new();
        private readonly ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection occurrenceContainers = new();
        private long lastOccurrenceId;

        public ScheduleView()
        {
            Focusable = true;
            AddResources();
            SetCurrentValue(ItemsProperty, new ObservableCollection<Occurrence>());
            SetCurrentValue(SelectedItemsProperty, new ObservableCollection<Occurrence>());
            Loaded += (sender, e) => devicePixelSnapSource.SetDpiScaleFrom(this);
        }

        public event EventHandler SelectedPeriodChanged;

        public ObservableCollection<Occurrence> Items
        {
            get => (ObservableCollection<Occurrence>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public ObservableCollection<Occurrence> SelectedItems
        {
            get => (ObservableCollection<Occurrence>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        ICollection<Occurrence> ISelectedItemsSource.SelectedItems => SelectedItems;

        public DateTimeSpan SelectedPeriod
        {
            get => (DateTimeSpan)GetValue(SelectedPeriodProperty);
            set => SetValue(SelectedPeriodProperty, value);
        }

        public bool IsSelectionVisible
        {
            get => (bool)GetValue(IsSelectionVisibleProperty);
            set => SetValue(IsSelectionVisibleProperty, value);
        }

        public ViewType ViewType
        {
            get => (ViewType)GetValue(ViewTypeProperty);
            set => SetValue(ViewTypeProperty, value);
        }

        /// <summary>
        /// The occurrence that a new one, drawn or typed in the view, starts from.
        /// </summary>
        public Occurrence NewOccurrencePlaceholder
        {
            get => (Occurrence)GetValue(NewOccurrencePlaceholderProperty);
            set => SetValue(NewOccurrencePlaceholderProperty, value);
        }

        public IReadOnlyList<DateOnly> Days
        {
            get => (IReadOnlyList<DateOnly>)GetValue(DaysProperty);
            set => SetValue(DaysProperty, value);
        }

        public IWorkShiftDefinition WorkShiftDefinition
        {
            get => (IWorkShiftDefinition)GetValue(WorkShiftDefinitionProperty);
            set => SetValue(WorkShiftDefinitionProperty, value);
        }

        public ICommand DaysViewGoToPreviousPeriodCommand
        {
            get => (ICommand)GetValue(DaysViewGoToPreviousPeriodCommandProperty);
            set => SetValue(DaysViewGoToPreviousPeriodCommandProperty, value);
        }

        public ICommand DaysViewGoToNextPeriodCommand
        {
            get => (ICommand)GetValue(DaysViewGoToNextPeriodCommandProperty);
            set => SetValue(DaysViewGoToNextPeriodCommandProperty, value);
        }

        internal DevicePixelSnap DevicePixelSnap => devicePixelSnapSource.DevicePixelSnap;

        /// <summary>
        /// Raises CollectionChanged for whichever collection Items is now; a new collection is a Reset.
        /// </summary>
        internal INotifyCollectionChanged InternalItemsChanged => itemsRelay;

        internal INotifyCollectionChanged InternalSelectedItemsChanged => selectedItemsRelay;

        long IOccurrenceIdGenerator.GetNewOccurrenceId()
        {
            // Below zero, so a generated id never meets one that the store gave.
            return Interlocked.Decrement(ref lastOccurrenceId);
        }

        internal bool TryRaiseDaysViewGoToPreviousPeriodCommand() => TryExecute(DaysViewGoToPreviousPeriodCommand);

        internal bool TryRaiseDaysViewGoToNextPeriodCommand() => TryExecute(DaysViewGoToNextPeriodCommand);

        /// <summary>
        /// Where the day's cell of the months view stands, relative to the view; an empty rect when
        /// the months view does not show the day.
        /// </summary>
        public Rect GetMonthViewRect(DateOnly date)
        {
            if (Child is MonthsViewPanel monthsView)
            {
                var days = MonthsViewInternalProperties.GetVisibleDays(monthsView);
                var columns = TimePanelProperties.GetColumnsCount(monthsView);
                var index = days.Select(d => DateOnly.FromDateTime(d.Start)).ToList().IndexOf(date);
                var horizontal = ScheduleViewProperties.GetHorizontalLayoutCalculations(monthsView);
                var vertical = ScheduleViewProperties.GetVerticalLayoutCalculations(monthsView);
                if (index >= 0 && columns > 0 && horizontal != null && vertical != null)
                {
                    var rect = new Rect(horizontal.GetOffset(index % columns), vertical.GetOffset(index / columns),
                        horizontal.GetLength(index % columns), vertical.GetLength(index / columns));
                    return monthsView.TransformToAncestor(this).TransformBounds(rect);
                }
            }

            return Rect.Empty;
        }

        private static bool TryExecute(ICommand command)
        {
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
                return true;
            }

            return false;
        }

        private void OnItemsChanged()
        {
            itemsRelay.Source = Items;
            CreateViewPanel();
        }

        /// <summary>
        /// Builds the panel of the current ViewType on the current Items.
        /// </summary>
        private void CreateViewPanel()
        {
            var items = Items;
            if (items == null)
            {
                Child = null;
                return;
            }

            if (ViewType == ViewType.MonthView)
            {
                var monthsView = new FullMonthsView(this, items, verticalLinesContainers, horizontalLinesContainers, dayOfWeekContainers,
                    selectionContainers, occurrenceContainers, this);
                monthsView.SetBinding(FullMonthsView.FirstVisibleDayProperty, new Binding { Source = this, Path = new PropertyPath(MonthsView.FirstVisibleDayProperty), Mode = BindingMode.OneWay });
                monthsView.SetBinding(MonthsViewPanel.VisibleWeeksCountProperty, new Binding { Source = this, Path = new PropertyPath(MonthsView.VisibleWeeksCountProperty), Mode = BindingMode.OneWay });
                Child = monthsView;
            }
            else
            {
                Child = new DaysViewPanel(this, items, items,
                    editOccurrenceHandler => new DayHeaderMonthsView(items, verticalLinesContainers, horizontalLinesContainers, dayOfWeekContainers,
                        selectionContainers, occurrenceContainers, this, editOccurrenceHandler),
                    verticalLinesContainers, horizontalLinesContainers, selectionContainers, occurrenceContainers, this);
            }
        }

        /// <summary>
        /// The styles that the view's panels look up, in their plainest form.
        /// </summary>
        private void AddResources()
        {
            var highlight = new SolidColorBrush(Color.FromArgb(0x40, 0x1E, 0x90, 0xFF));
            var past = new SolidColorBrush(Color.FromArgb(0x20, 0x80, 0x80, 0x80));
            Resources.Add("ResizeHighlightPanelStyle", StyleOf<HighlightPanel>(new Setter(HighlightPanel.BrushProperty, highlight)));
            Resources.Add("DaysInThePastHighlightPanelStyle", StyleOf<HighlightPanel>(new Setter(HighlightPanel.BrushProperty, past)));
            Resources.Add("DaysInThePastDayMonthViewHighlightPanelStyle", StyleOf<HighlightPanel>(new Setter(HighlightPanel.BrushProperty, past)));
            Resources.Add("TimeIndicatorStyle", StyleOf<TextBlock>(new Setter(TextBlock.MarginProperty, new Thickness(4, 0, 0, 0))));
            Resources.Add("DaysViewMonthsViewAppointmentsHostScrollViewerStyle", StyleOf<ScrollViewer>(new Setter(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto)));
            Resources.Add("OccurrenceTextBoxStyle", StyleOf<TextBox>(new Setter(TextBox.BorderThicknessProperty, new Thickness(0))));
            // Each event wears its calendar's colour (the occurrence's, the container's DataContext), full while it is selected.
            var eventColor = new MultiBinding { Converter = new OfficeSuite.Organizer.Wpf.Converters.EventBackgroundColorConverter() };
            eventColor.Bindings.Add(new Binding(nameof(Occurrence.Color)));
            eventColor.Bindings.Add(new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(OccurrenceContainerPanel), 1), Path = new PropertyPath(OccurrenceContainerPanel.IsSelectedProperty) });
            Resources.Add("OccurrenceBackgroundStyle", StyleOf<Border>(new Setter(Border.BackgroundProperty, eventColor)));
            Resources.Add("OccurrenceBackgroundMaskStyle", StyleOf<Border>(new Setter(Border.BackgroundProperty, Brushes.Transparent)));
            Resources.Add("OccurrenceStatusIndicatorStyle", StyleOf<Border>(new Setter(Border.BackgroundProperty, Brushes.SteelBlue)));
            Resources.Add("OccurrenceResizeThumbStartStyle", StyleOf<Border>(new Setter(Border.CursorProperty, Cursors.SizeNS), new Setter(Border.BackgroundProperty, Brushes.Transparent)));
            Resources.Add("OccurrenceResizeThumbEndStyle", StyleOf<Border>(new Setter(Border.CursorProperty, Cursors.SizeNS), new Setter(Border.BackgroundProperty, Brushes.Transparent)));

            var label = new FrameworkElementFactory(typeof(TextBlock));
            label.SetBinding(TextBlock.TextProperty, new Binding(nameof(DayOfWeekItem.Name)));
            label.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            Resources.Add(typeof(DayOfWeekLabelContainer), StyleOf<DayOfWeekLabelContainer>(new Setter(Control.TemplateProperty, new ControlTemplate(typeof(DayOfWeekLabelContainer)) { VisualTree = label })));
        }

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
        /// Passes on the CollectionChanged of its Source, and a Reset when the Source is replaced.
        /// </summary>
        private class CollectionChangedRelay : INotifyCollectionChanged
        {
            private INotifyCollectionChanged source;

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public INotifyCollectionChanged Source
            {
                get => source;
                set
                {
                    if (source != null)
                    {
                        source.CollectionChanged -= Source_CollectionChanged;
                    }

                    source = value;
                    if (source != null)
                    {
                        source.CollectionChanged += Source_CollectionChanged;
                    }

                    CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }

            private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                CollectionChanged?.Invoke(this, e);
            }
        }
    }

    /// <summary>
    /// The days view's settings on the schedule view.
    /// </summary>
    public static class DaysView
    {
        /// <summary>
        /// The occurrence to scroll into view; the panels clear it once they have.
        /// </summary>
        public static readonly DependencyProperty ScrollToOccurrenceProperty = DependencyProperty.RegisterAttached("ScrollToOccurrence", typeof(OccurrenceId?), typeof(DaysView),
            new PropertyMetadata(null));

        /// <summary>
        /// The first visible time of the day: the days view's visible area start under its public name.
        /// </summary>
        public static readonly DependencyProperty ViewportStartTimeProperty = DaysViewInternalProperties.VisibleAreaStartProperty.AddOwner(typeof(DaysView));

        public static OccurrenceId? GetScrollToOccurrence(DependencyObject obj) => (OccurrenceId?)obj.GetValue(ScrollToOccurrenceProperty);

        public static void SetScrollToOccurrence(DependencyObject obj, OccurrenceId? value) => obj.SetValue(ScrollToOccurrenceProperty, value);

        public static TimeOnly GetViewportStartTime(DependencyObject obj) => (TimeOnly)obj.GetValue(ViewportStartTimeProperty);

        public static void SetViewportStartTime(DependencyObject obj, TimeOnly value) => obj.SetValue(ViewportStartTimeProperty, value);
    }

    /// <summary>
    /// The months view's settings on the schedule view: the first day it shows and how many weeks.
    /// </summary>
    public static class MonthsView
    {
        public static readonly DependencyProperty FirstVisibleDayProperty = DependencyProperty.RegisterAttached("FirstVisibleDay", typeof(DateOnly), typeof(MonthsView),
            new FrameworkPropertyMetadata(DateOnly.FromDateTime(DateTime.Today), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty VisibleWeeksCountProperty = DependencyProperty.RegisterAttached("VisibleWeeksCount", typeof(int), typeof(MonthsView),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static DateOnly GetFirstVisibleDay(DependencyObject obj) => (DateOnly)obj.GetValue(FirstVisibleDayProperty);

        public static void SetFirstVisibleDay(DependencyObject obj, DateOnly value) => obj.SetCurrentValue(FirstVisibleDayProperty, value);

        public static int GetVisibleWeeksCount(DependencyObject obj) => (int)obj.GetValue(VisibleWeeksCountProperty);

        public static void SetVisibleWeeksCount(DependencyObject obj, int value) => obj.SetCurrentValue(VisibleWeeksCountProperty, value);
    }

    /// <summary>
    /// The layout that a panel hands to its children: its columns (horizontal) and rows (vertical).
    /// </summary>
    internal static class ScheduleViewProperties
    {
        public static readonly DependencyProperty HorizontalLayoutCalculationsProperty = DependencyProperty.RegisterAttached("HorizontalLayoutCalculations", typeof(ILayoutCalculations), typeof(ScheduleViewProperties),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty VerticalLayoutCalculationsProperty = DependencyProperty.RegisterAttached("VerticalLayoutCalculations", typeof(ILayoutCalculations), typeof(ScheduleViewProperties),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public static ILayoutCalculations GetHorizontalLayoutCalculations(DependencyObject obj) => (ILayoutCalculations)obj.GetValue(HorizontalLayoutCalculationsProperty);

        public static void SetHorizontalLayoutCalculations(DependencyObject obj, ILayoutCalculations value) => obj.SetCurrentValue(HorizontalLayoutCalculationsProperty, value);

        public static ILayoutCalculations GetVerticalLayoutCalculations(DependencyObject obj) => (ILayoutCalculations)obj.GetValue(VerticalLayoutCalculationsProperty);

        public static void SetVerticalLayoutCalculations(DependencyObject obj, ILayoutCalculations value) => obj.SetCurrentValue(VerticalLayoutCalculationsProperty, value);
    }

    /// <summary>
    /// The days view's state that its panels share; each value set on the schedule view is inherited
    /// by the panels under it.
    /// </summary>
    internal static class DaysViewInternalProperties
    {
        public static readonly DependencyProperty DaysProperty = Inherited("Days", typeof(IReadOnlyList<DateOnly>), Array.Empty<DateOnly>());
        public static readonly DependencyProperty RowsProperty = Inherited("Rows", typeof(IReadOnlyList<TimeLineRow>), Array.Empty<TimeLineRow>());
        public static readonly DependencyProperty VisibleAreaStartProperty = Inherited("VisibleAreaStart", typeof(TimeOnly), new TimeOnly(8, 0));
        public static readonly DependencyProperty VisibleAreaHeightProperty = Inherited("VisibleAreaHeight", typeof(TimeOnly), default(TimeOnly));
        public static readonly DependencyProperty DisplayDayNumbersProperty = Inherited("DisplayDayNumbers", typeof(bool), true);
        public static readonly DependencyProperty DisplayDayOfWeekNamesProperty = Inherited("DisplayDayOfWeekNames", typeof(bool), true);
        public static readonly DependencyProperty WorkShiftDefinitionProperty = Inherited("WorkShiftDefinition", typeof(IWorkShiftDefinition), DefaultWorkShiftDefinition.Default);

        private static DependencyProperty Inherited(string name, Type type, object defaultValue)
        {
            return DependencyProperty.RegisterAttached(name, type, typeof(DaysViewInternalProperties),
                new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
        }

        public static IReadOnlyList<DateOnly> GetDays(DependencyObject obj) => (IReadOnlyList<DateOnly>)obj.GetValue(DaysProperty);

        public static IReadOnlyList<TimeLineRow> GetRows(DependencyObject obj) => (IReadOnlyList<TimeLineRow>)obj.GetValue(RowsProperty);

        public static void SetRows(DependencyObject obj, IReadOnlyList<TimeLineRow> value) => obj.SetCurrentValue(RowsProperty, value);

        public static TimeOnly GetVisibleAreaStart(DependencyObject obj) => (TimeOnly)obj.GetValue(VisibleAreaStartProperty);

        public static void SetVisibleAreaStart(DependencyObject obj, TimeOnly value) => obj.SetCurrentValue(VisibleAreaStartProperty, value);

        public static TimeOnly GetVisibleAreaHeight(DependencyObject obj) => (TimeOnly)obj.GetValue(VisibleAreaHeightProperty);

        public static void SetVisibleAreaHeight(DependencyObject obj, TimeOnly value) => obj.SetCurrentValue(VisibleAreaHeightProperty, value);
    }
}
