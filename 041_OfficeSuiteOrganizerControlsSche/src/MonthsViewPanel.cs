/*
 * Builds and lays out a month-style schedule surface: a day-of-week header, horizontal and
 * vertical grid lines, past-days and resize highlights, a selection layer, a today decoration,
 * day-number items and the appointments panel. Nothing visual exists until OnFirstMeasure creates
 * the shared time service and the row and column calculators, subscribes to selected-period
 * changes and then builds every child in a fixed order. The children get their layout inputs
 * through one-way bindings to attached properties on this panel. MeasureOverride computes and
 * stores those properties, such as visible days, total days, weeks count and horizontal and
 * vertical layout, before it measures the children that read them. ArrangeOverride then puts the
 * header on top and the other layers in the area below it. Subclasses must supply weeks-count
 * coercion and the appointments panel, and they may replace the appointments host, how it is
 * measured and the rectangle it is arranged in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	/// <summary>
	/// Abstract base; a concrete panel must implement VisibleWeeksCountCoerceValue and the
	/// CreateMonthsViewAppointments factory, which is the only place the appointments panel type is
	/// chosen.
	/// </summary>
	internal abstract class MonthsViewPanel : TimePanel, IScheduleViewPanel
	{
		#region Fields

		/// <summary>
		/// Default is 1. Any change invalidates both measure and arrange, so the grid is
		/// recalculated on the next pass, and coercion is routed to the subclass through
		/// VisibleWeeksCountCoerceValue.
		/// </summary>
		public static readonly DependencyProperty VisibleWeeksCountProperty = DependencyProperty.Register(
			nameof(VisibleWeeksCount), typeof(int),
			typeof(MonthsViewPanel), new FrameworkPropertyMetadata(1,
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange,
				OnVisibleWeeksCountPropertyChanged,
				OnVisibleWeeksCountPropertyCoerceValue));

		/// <summary>
		/// Occurrence source handed unchanged to the subclass factory that creates the appointments
		/// panel.
		/// </summary>
		private readonly ObservableCollection<Occurrence> items;

		/// <summary>
		/// Border containers for the horizontal grid lines, passed to HorizontalLinesPanel when the
		/// children are built.
		/// </summary>
		private readonly ItemContainerGenerator<int, Border>.DetachedItemContainerCollection
			horizontalLinesItemContainers;

		/// <summary>
		/// One container collection shared by three children: the selection panel, the resize
		/// highlight and the days-in-the-past highlight all receive it.
		/// </summary>
		private readonly ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection
			selectionItemContainers;

		/// <summary>
		/// Containers for appointment segments, passed through to the appointments panel factory.
		/// </summary>
		private readonly
			ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection
			appointmentsContainers;

		/// <summary>
		/// Containers for the day-of-week labels, consumed by the header built in
		/// CreateDayOfWeekLabelsHeader.
		/// </summary>
		private readonly
			ItemContainerGenerator<DayOfWeekItem, DayOfWeekLabelContainer>.DetachedItemContainerCollection
			daysHeaderItemContainers;

		/// <summary>
		/// Reused on every measure pass; it is cleared and refilled, not reallocated. A copy is
		/// handed to the past-days highlight panel, which is why the SequenceEqual
		/// check compares against that panel's current periods.
		/// </summary>
		private readonly List<DateTimeSpan> daysBeforeToday = new List<DateTimeSpan>();

		/// <summary>
		/// These child fields stay null until CreateChildren runs from OnFirstMeasure;
		/// MeasureOverride and ArrangeOverride dereference them without checks, so they rely on the
		/// first measure having happened.
		/// </summary>
		private HorizontalLinesPanel horizontalLinesPanel;
		private MonthsViewItems monthsViewItems;
		private MonthsViewAppointments monthsViewAppointments;
		private UIElement monthsViewAppointmentsHost;
		private MonthsViewSelectionPanel selectionPanel;
		private HighlightPanel resizeHighlightPanel;
		private HighlightPanel daysInThePastHighlightPanel;
		private MonthsViewTodayDecorationPanel monthsViewTodayDecorationPanel;
		private DayOfWeekLabelsHeader header;

		/// <summary>
		/// Created in the constructor around this panel and exposed through the TimePanelHitTest
		/// override.
		/// </summary>
		protected readonly ITimePanelHitTest timePanelHitTest;

		/// <summary>
		/// Set when a resize highlight is first shown and cleared only by CancelResizeHighlight; it
		/// keeps repeated HighlightResizePeriod calls from changing the periods again.
		/// </summary>
		private bool isResizeHighlighting;
		/// <summary>
		/// Created in OnFirstMeasure and captured by the hit tester, the arrange-rect provider,
		/// every highlight-targets provider, the items panel and the appointments panel, so it must
		/// exist before CreateChildren runs.
		/// </summary>
		private MonthsViewTimeService monthsViewTimeGrid;
		/// <summary>
		/// Turns the available width and the column count into the column layout that
		/// MeasureOverride publishes to children on every pass.
		/// </summary>
		private MonthsViewColumns horizontalLayoutCalculations;

		#endregion

		/// <summary>
		/// Only stores dependencies and builds the hit test; no child panels or time service exist
		/// yet, because they are created lazily on the first measure.
		/// </summary>
		public MonthsViewPanel(MonthsViewMode monthsViewMode,
			ObservableCollection<Occurrence> items,
			ItemContainerGenerator<int, Border>.DetachedItemContainerCollection verticalLinesItemContainers,
			ItemContainerGenerator<int, Border>.DetachedItemContainerCollection horizontalLinesItemContainers,
			ItemContainerGenerator<DayOfWeekItem, DayOfWeekLabelContainer>.DetachedItemContainerCollection
				daysOfWeekHeaderItemContainers,
			ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection
				selectionItemContainers,
			ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection
				appointmentsContainers,
			IOccurrenceIdGenerator occurrenceIdGenerator) : base(verticalLinesItemContainers)
		{
			MonthsViewMode = monthsViewMode;
			this.items = items;
			this.horizontalLinesItemContainers = horizontalLinesItemContainers;
			this.selectionItemContainers = selectionItemContainers;
			this.appointmentsContainers = appointmentsContainers;
			daysHeaderItemContainers = daysOfWeekHeaderItemContainers;
			OccurrenceIdGenerator = occurrenceIdGenerator;
			timePanelHitTest = new TimePanelHitTest(this);
		}

		// Something changed the highlighting state of the time panel
		internal event EventHandler<EventArgs> IsSelectionVisibleChanged;

		/// <summary>
		/// Passed to the time service's Calculate in MeasureOverride together with the visible
		/// intervals and the column count.
		/// </summary>
		public int VisibleWeeksCount
		{
			get => (int) GetValue(VisibleWeeksCountProperty);
			set => SetValue(VisibleWeeksCountProperty, value);
		}

		/// <summary>
		/// Static coerce callback; it forwards the raw int to the instance method so each subclass
		/// can limit the value.
		/// </summary>
		private static object OnVisibleWeeksCountPropertyCoerceValue(DependencyObject d, object baseValue)
		{
			return ((MonthsViewPanel) d).VisibleWeeksCountCoerceValue((int) baseValue);
		}

		/// <summary>
		/// Passes only the old value; an override reads the new one from VisibleWeeksCount.
		/// </summary>
		private static void OnVisibleWeeksCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((MonthsViewPanel) d).VisibleWeeksCountChanged((int) e.OldValue);
		}

		/// <summary>
		/// Empty hook for subclasses that must react after the weeks count has changed.
		/// </summary>
		protected virtual void VisibleWeeksCountChanged(int oldValue)
		{
		}

		/// <summary>
		/// Receives the requested weeks count and returns the value that is actually stored.
		/// </summary>
		protected internal abstract int VisibleWeeksCountCoerceValue(int value);

		/// <summary>
		/// Subclass factory; the non-abstract overload below calls it and then adds the bindings
		/// every appointments panel needs.
		/// </summary>
		protected abstract MonthsViewAppointments CreateMonthsViewAppointments(
			IMonthsViewTimeService monthsViewTimeService,
			ObservableCollection<Occurrence> items,
			ITimeSpanHitTest timeSpanHitTest,
			ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection
				appointmentsContainers);

		internal MonthsViewMode MonthsViewMode { get; }

		/// <summary>
		/// Only the first call after a cancel shows the period and reserves one extra placeholder
		/// slot, for example HighestSlotCount 3 gives 4 placeholder slots. Later calls are ignored
		/// until CancelResizeHighlight resets the flag, and HideResizeHighlight alone does not
		/// reset it.
		/// </summary>
		internal void HighlightResizePeriod(DateTimeSpan period)
		{
			if (!isResizeHighlighting)
			{
				isResizeHighlighting = true;
				resizeHighlightPanel.HighlightPeriods = new[] {period};
				monthsViewAppointments.PlaceholderSlotsCount = monthsViewAppointments.HighestSlotCount + 1;
			}
		}

		/// <summary>
		/// Clears the highlighted periods but keeps the flag and the placeholder slots, so a later
		/// HighlightResizePeriod does nothing until a cancel.
		/// </summary>
		internal void HideResizeHighlight()
		{
			resizeHighlightPanel.HighlightPeriods = Array.Empty<DateTimeSpan>();
		}

		/// <summary>
		/// Fully undoes HighlightResizePeriod: it drops the placeholder slots, clears the flag and
		/// empties the highlight.
		/// </summary>
		internal void CancelResizeHighlight()
		{
			monthsViewAppointments.PlaceholderSlotsCount = 0;
			isResizeHighlighting = false;
			HideResizeHighlight();
		}


		protected override ITimePanelHitTest TimePanelHitTest => timePanelHitTest;

		/// <summary>
		/// Row calculator created in OnFirstMeasure and used by MeasureMonthsViewAppointments,
		/// which subclasses may override.
		/// </summary>
		protected MonthsViewRows VerticalLayoutCalculations { get; private set; }

		public override IOccurrenceIdGenerator OccurrenceIdGenerator { get; }

		/// <summary>
		/// Exposes the panel itself, not the host that CreateMonthsViewAppointmentsHost may wrap it
		/// in.
		/// </summary>
		public override AppointmentsPanel AppointmentsPanel => monthsViewAppointments;

		/// <summary>
		/// Day-number items act as the selection surface.
		/// </summary>
		public override Panel SelectionSurface => monthsViewItems;

		/// <summary>
		/// Assigns the field as well as returning it. Every binding is one-way from this panel,
		/// except IsSelectionVisible, which comes from ScheduleView.
		/// </summary>
		private MonthsViewItems CreateMonthsViewItems()
		{
			monthsViewItems = new MonthsViewItems(monthsViewTimeGrid);
			monthsViewItems.SetBinding(MonthsViewInternalProperties.TotalDaysProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.TotalDaysProperty),
					Mode = BindingMode.OneWay
				});
			monthsViewItems.SetBinding(MonthsViewInternalProperties.WeeksCountProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.WeeksCountProperty),
					Mode = BindingMode.OneWay
				});
			monthsViewItems.SetBinding(ScheduleViewProperties.HorizontalLayoutCalculationsProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(ScheduleViewProperties.HorizontalLayoutCalculationsProperty),
					Mode = BindingMode.OneWay
				});
			monthsViewItems.SetBinding(ScheduleViewProperties.VerticalLayoutCalculationsProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(ScheduleViewProperties.VerticalLayoutCalculationsProperty),
					Mode = BindingMode.OneWay
				});
			monthsViewItems.SetBinding(TimePanelProperties.ColumnsCountProperty, new Binding
			{
				Source = this,
				Path = new PropertyPath(TimePanelProperties.ColumnsCountProperty),
				Mode = BindingMode.OneWay
			});
			monthsViewItems.SetBinding(MonthsViewInternalProperties.VisibleDaysProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.VisibleDaysProperty),
					Mode = BindingMode.OneWay
				}
			);
			monthsViewItems.SetBinding(TimePanelProperties.IsSelectionVisibleProperty, new Binding
			{
				Source = ScheduleView,
				Path = new PropertyPath(ScheduleView.IsSelectionVisibleProperty),
				Mode = BindingMode.OneWay
			});
			monthsViewItems.SetBinding(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty),
					Mode = BindingMode.OneWay
				}
			);
			monthsViewItems.SetBinding(MonthsViewInternalProperties.DisplayDayNumbersProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayNumbersProperty),
					Mode = BindingMode.OneWay
				}
			);
			return monthsViewItems;
		}

		/// <summary>
		/// StartWithOffset is always true here. LinesCount is not bound directly: a converter
		/// derives it from this panel's WeeksCount.
		/// </summary>
		private HorizontalLinesPanel CreateHorizontalLinesPanel()
		{
			var horizontalLinesPanel =
				new HorizontalLinesPanel(horizontalLinesItemContainers) {StartWithOffset = true};
			horizontalLinesPanel.SetBinding(ScheduleViewProperties.VerticalLayoutCalculationsProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(ScheduleViewProperties.VerticalLayoutCalculationsProperty),
					Mode = BindingMode.OneWay
				});
			horizontalLinesPanel.SetBinding(LinesPanel.LinesCountProperty, new Binding
			{
				Source = this,
				Path = new PropertyPath(MonthsViewInternalProperties.WeeksCountProperty),
				Converter = Converters.WeeksCountToHorizontalLinesCountConverter.Instance,
				Mode = BindingMode.OneWay
			});
			horizontalLinesPanel.SetBinding(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty),
					Mode = BindingMode.OneWay
				});
			return horizontalLinesPanel;
		}

		/// <summary>
		/// Full mode starts the vertical lines with an offset and uses the matching converter
		/// instance, while other modes use neither. The line count is derived from ColumnsCount in
		/// both cases.
		/// </summary>
		protected override VerticalLinesPanel CreateVerticalLinesPanel()
		{
			var verticalLinesPanel = base.CreateVerticalLinesPanel();
			IValueConverter converter;

			if (MonthsViewMode == MonthsViewMode.Full)
			{
				verticalLinesPanel.StartWithOffset = true;
				converter = Converters.DaysPerWeekToVerticalLinesCountConverter.InstanceStartWithOffset;
			}
			else
			{
				verticalLinesPanel.StartWithOffset = false;
				converter = Converters.DaysPerWeekToVerticalLinesCountConverter.Instance;
			}

			verticalLinesPanel.SetBinding(LinesPanel.LinesCountProperty, new Binding
			{
				Source = this,
				Path = new PropertyPath(TimePanelProperties.ColumnsCountProperty),
				Converter = converter,
				Mode = BindingMode.OneWay
			});

			verticalLinesPanel.SetBinding(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty),
					Mode = BindingMode.OneWay
				});
			return verticalLinesPanel;
		}

		/// <summary>
		/// Wraps the abstract factory, handing it the shared time service, the occurrences and the
		/// hit tester, and then binds the layout and display properties that MeasureOverride sets.
		/// </summary>
		private MonthsViewAppointments CreateMonthsViewAppointments(TimeSpanHitTester timeSpanHitTester)
		{
			var monthsViewAppointments = CreateMonthsViewAppointments(
				monthsViewTimeService: monthsViewTimeGrid,
				items: items,
				timeSpanHitTest: timeSpanHitTester,
				appointmentsContainers: appointmentsContainers);
			monthsViewAppointments.SetBinding(ScheduleViewProperties.HorizontalLayoutCalculationsProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(ScheduleViewProperties.HorizontalLayoutCalculationsProperty),
					Mode = BindingMode.OneWay
				});
			monthsViewAppointments.SetBinding(ScheduleViewProperties.VerticalLayoutCalculationsProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(ScheduleViewProperties.VerticalLayoutCalculationsProperty),
					Mode = BindingMode.OneWay
				});
			monthsViewAppointments.SetBinding(MonthsViewInternalProperties.WeeksCountProperty, new Binding
			{
				Source = this,
				Path = new PropertyPath(MonthsViewInternalProperties.WeeksCountProperty),
				Mode = BindingMode.OneWay
			});
			monthsViewAppointments.SetBinding(TimePanelProperties.ColumnsCountProperty, new Binding
			{
				Source = this,
				Path = new PropertyPath(TimePanelProperties.ColumnsCountProperty),
				Mode = BindingMode.OneWay
			});
			monthsViewAppointments.SetBinding(MonthsViewInternalProperties.VisibleDaysProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.VisibleDaysProperty),
					Mode = BindingMode.OneWay
				}
			);
			// OneWayToSource reverses the flow: the appointments panel's ItemsCount is pushed back
			// into this panel's TimePanel.ItemsCountProperty.
			monthsViewAppointments.SetBinding(AppointmentsPanel.ItemsCountProperty, new Binding
			{
				Source = this,
				Path = new PropertyPath(TimePanel.ItemsCountProperty),
				Mode = BindingMode.OneWayToSource
			});
			monthsViewAppointments.SetBinding(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty),
					Mode = BindingMode.OneWay
				}
			);
			monthsViewAppointments.SetBinding(MonthsViewInternalProperties.DisplayDayNumbersProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayNumbersProperty),
					Mode = BindingMode.OneWay
				}
			);
			return monthsViewAppointments;
		}

		/// <summary>
		/// Each highlight-style panel gets its own MonthsViewHighlightTargetsProvider; the lambda
		/// reads WeeksCount when called, so it always sees the latest measured value. The selected
		/// period and selection visibility come from ScheduleView.
		/// </summary>
		private MonthsViewSelectionPanel CreateSelectionPanel(ArrangeRectProvider arrangeRectProvider,
			ITimeSpanHitTest timeSpanHitTest)
		{
			var monthsViewHighlightTargetsProvider = new MonthsViewHighlightTargetsProvider(monthsViewTimeGrid,
				() => MonthsViewInternalProperties.GetWeeksCount(this));

			var selectionPanel = new MonthsViewSelectionPanel(monthsViewHighlightTargetsProvider,
				arrangeRectProvider,
				selectionItemContainers);

			selectionPanel.SetBinding(MonthsViewInternalProperties.VisibleDaysProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.VisibleDaysProperty),
					Mode = BindingMode.OneWay
				}
			);
			selectionPanel.SetBinding(SelectionPanel.SelectionPeriodProperty, new Binding
			{
				Source = ScheduleView,
				Path = new PropertyPath(ScheduleView.SelectedPeriodProperty),
				Mode = BindingMode.OneWay
			});
			selectionPanel.SetBinding(TimePanelProperties.IsSelectionVisibleProperty,
				new Binding
				{
					Source = ScheduleView,
					Path = new PropertyPath(ScheduleView.IsSelectionVisibleProperty),
					Mode = BindingMode.OneWay
				});
			selectionPanel.SetBinding(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty),
					Mode = BindingMode.OneWay
				}
			);
			// We don't want to highlight too small intervals (for performance reasons)
			selectionPanel.MinimumInterval = TimeSpan.TicksPerDay * 10;

			return selectionPanel;
		}

		/// <summary>
		/// Receives the mode and the shared arrange-rect provider; only visible days and the
		/// day-of-week names flag are bound.
		/// </summary>
		private MonthsViewTodayDecorationPanel CreateMonthsViewTodayDecorationPanel(
			ArrangeRectProvider arrangeRectProvider)
		{
			var monthsViewTodayDecorationPanel =
				new MonthsViewTodayDecorationPanel(MonthsViewMode, arrangeRectProvider);
			monthsViewTodayDecorationPanel.SetBinding(MonthsViewInternalProperties.VisibleDaysProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.VisibleDaysProperty),
					Mode = BindingMode.OneWay
				}
			);
			monthsViewTodayDecorationPanel.SetBinding(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty),
					Mode = BindingMode.OneWay
				}
			);
			return monthsViewTodayDecorationPanel;
		}

		/// <summary>
		/// Assigns the resizeHighlightPanel field directly as well as returning it. The style comes
		/// from FindResource, which throws if the key cannot be resolved.
		/// </summary>
		private HighlightPanel CreateResizeHighlightPanel(ArrangeRectProvider arrangeRectProvider)
		{
			var monthsViewHighlightTargetsProvider = new MonthsViewHighlightTargetsProvider(monthsViewTimeGrid,
				() => MonthsViewInternalProperties.GetWeeksCount(this));

			resizeHighlightPanel = new HighlightPanel(monthsViewHighlightTargetsProvider,
				arrangeRectProvider,
				selectionItemContainers);
			resizeHighlightPanel.SetBinding(MonthsViewInternalProperties.VisibleDaysProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.VisibleDaysProperty),
					Mode = BindingMode.OneWay
				}
			);
			resizeHighlightPanel.Style =
				(Style) FindResource("ResizeHighlightPanelStyle");
			resizeHighlightPanel.SetBinding(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty),
					Mode = BindingMode.OneWay
				}
			);
			return resizeHighlightPanel;
		}

		/// <summary>
		/// Also assigns its field directly. The DaysViewHeader mode gets a different style resource
		/// from every other mode.
		/// </summary>
		private HighlightPanel CreateDaysInThePastHighlightPanel(ArrangeRectProvider arrangeRectProvider)
		{
			var monthsViewHighlightTargetsProvider = new MonthsViewHighlightTargetsProvider(monthsViewTimeGrid,
				() => MonthsViewInternalProperties.GetWeeksCount(this));

			daysInThePastHighlightPanel = new HighlightPanel(monthsViewHighlightTargetsProvider, arrangeRectProvider,
				selectionItemContainers);
			daysInThePastHighlightPanel.SetBinding(MonthsViewInternalProperties.VisibleDaysProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.VisibleDaysProperty),
					Mode = BindingMode.OneWay
				}
			);

			daysInThePastHighlightPanel.SetBinding(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty),
					Mode = BindingMode.OneWay
				}
			);
			if (MonthsViewMode == MonthsViewMode.DaysViewHeader)
			{
				daysInThePastHighlightPanel.Style =
					(Style) FindResource("DaysInThePastDayMonthViewHighlightPanelStyle");
			}
			else
			{
				daysInThePastHighlightPanel.Style =
					(Style) FindResource("DaysInThePastHighlightPanelStyle");
			}

			return daysInThePastHighlightPanel;
		}

		/// <summary>
		/// The header is the only child bound to ScheduleView's ViewType; its other inputs are this
		/// panel's layout, weeks, visible days, columns and display flags.
		/// </summary>
		private DayOfWeekLabelsHeader CreateDayOfWeekLabelsHeader()
		{
			var daysOfWeekHeader = new DayOfWeekLabelsHeader(MonthsViewMode, daysHeaderItemContainers);

			daysOfWeekHeader.SetBinding(ScheduleViewProperties.HorizontalLayoutCalculationsProperty,
				new Binding
				{
					Source = this,
					Path = new PropertyPath(ScheduleViewProperties.HorizontalLayoutCalculationsProperty),
					Mode = BindingMode.OneWay
				});
			daysOfWeekHeader.SetBinding(DayOfWeekLabelsHeader.ViewTypeProperty, new Binding
				{
					Source = this.ScheduleView,
					Path = new PropertyPath(ScheduleView.ViewTypeProperty),
					Mode = BindingMode.OneWay
				}
			);
			daysOfWeekHeader.SetBinding(MonthsViewInternalProperties.WeeksCountProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.WeeksCountProperty),
					Mode = BindingMode.OneWay
				}
			);
			daysOfWeekHeader.SetBinding(MonthsViewInternalProperties.VisibleDaysProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.VisibleDaysProperty),
					Mode = BindingMode.OneWay
				}
			);
			daysOfWeekHeader.SetBinding(TimePanelProperties.ColumnsCountProperty, new Binding
			{
				Source = this,
				Path = new PropertyPath(TimePanelProperties.ColumnsCountProperty),
				Mode = BindingMode.OneWay
			});
			daysOfWeekHeader.SetBinding(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty),
					Mode = BindingMode.OneWay
				}
			);
			daysOfWeekHeader.SetBinding(MonthsViewInternalProperties.DisplayDayNumbersProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayNumbersProperty),
					Mode = BindingMode.OneWay
				}
			);
			return daysOfWeekHeader;
		}

		// Called on FirstMeasure
		private void CreateChildren()
		{
			//NOTE: The order in which the child elemens are created is important!

			horizontalLinesPanel = CreateHorizontalLinesPanel();

			// The hit tester receives lambdas rather than values, so each hit test reads the
			// layout that the latest measure pass stored.
			var timeSpanHitTester = new TimeSpanHitTester(
				monthsViewTimeGrid,
				() => ScheduleViewProperties.GetHorizontalLayoutCalculations(this),
				() => ScheduleViewProperties.GetVerticalLayoutCalculations(this),
				() => TimePanelProperties.GetColumnsCount(this),
				() => MonthsViewInternalProperties.GetWeeksCount(this));

			// Needs monthsViewTimeGrid, which OnFirstMeasure sets before calling CreateChildren.
			monthsViewItems = CreateMonthsViewItems();

			monthsViewAppointments = CreateMonthsViewAppointments(timeSpanHitTester);

			// The host must be built after the appointments panel it wraps; the default host is
			// the panel itself.
			monthsViewAppointmentsHost = CreateMonthsViewAppointmentsHost(monthsViewAppointments);

			// One provider shared by selection, both highlights and the today decoration, so all
			// of them compute cell rectangles the same way.
			var arrangeRectProvider = new ArrangeRectProvider(
				monthsViewTimeGrid,
				() => ScheduleViewProperties.GetHorizontalLayoutCalculations(this),
				() => ScheduleViewProperties.GetVerticalLayoutCalculations(this),
				() => TimePanelProperties.GetColumnsCount(this),
				() => MonthsViewInternalProperties.GetWeeksCount(this));

			selectionPanel = CreateSelectionPanel(arrangeRectProvider, timeSpanHitTester);
			resizeHighlightPanel = CreateResizeHighlightPanel(arrangeRectProvider);
			daysInThePastHighlightPanel = CreateDaysInThePastHighlightPanel(arrangeRectProvider);
			monthsViewTodayDecorationPanel = CreateMonthsViewTodayDecorationPanel(arrangeRectProvider);

			// Fixed height: once measured, the header's DesiredSize.Height is 30 when it is
			// visible and 0 when it is collapsed, which is the offset that measure and arrange
			// use.
			header = CreateDayOfWeekLabelsHeader();
			header.Height = 30;
			// Panel children are drawn in insertion order, so the header and highlights sit at the
			// bottom and the appointments host is drawn on top of everything.
			Children.Add(header);
			Children.Add(daysInThePastHighlightPanel);
			Children.Add(resizeHighlightPanel);
			Children.Add(selectionPanel);
			Children.Add(horizontalLinesPanel);
			Children.Add(verticalLinesPanel);
			Children.Add(monthsViewTodayDecorationPanel);
			Children.Add(monthsViewItems);
			Children.Add(monthsViewAppointmentsHost);
		}

		protected virtual UIElement CreateMonthsViewAppointmentsHost(MonthsViewAppointments monthsViewAppointments)
		{
			return monthsViewAppointments;
		}

		private MonthsViewTimeService CreateMonthsViewTimeGrid()
		{
			return new MonthsViewTimeService();
		}

		/// <summary>
		/// The time service and both calculators must exist before CreateChildren captures them.
		/// CreateChildren also adds verticalLinesPanel from the base class, which is why it runs
		/// after base.OnFirstMeasure.
		/// </summary>
		protected override void OnFirstMeasure()
		{
			monthsViewTimeGrid = CreateMonthsViewTimeGrid();

			horizontalLayoutCalculations = new MonthsViewColumns(ScheduleView.DevicePixelSnap);
			VerticalLayoutCalculations = new MonthsViewRows(ScheduleView.DevicePixelSnap);

			ScheduleView.SelectedPeriodChanged += ScheduleView_SelectedPeriodChanged;
			base.OnFirstMeasure();
			CreateChildren();
		}

		/// <summary>
		/// A new selected period only needs the selection layer re-measured; the bound
		/// SelectionPeriod value feeds its next pass.
		/// </summary>
		private void ScheduleView_SelectedPeriodChanged(object sender, EventArgs e)
		{
			selectionPanel.InvalidateMeasure();
		}
		
		#region Measure

		/// <summary>
		/// If the visible days are null or empty, the result stays default. TotalDays and
		/// WeeksCount become 0 and the past-days highlight is cleared, but SetVisibleDays is
		/// skipped, so the previous visible days remain.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			base.MeasureOverride(availableSize);
			MonthsViewTimeService.Result monthsViewTimeGridResult = default;

			// The null-forgiving operator only silences the compiler; the pattern check below
			// still handles null.
			var visibleIntervals = MonthsViewInternalProperties.GetVisibleDays(this)!;

			var columnsCount = TimePanelProperties.GetColumnsCount(this);
			if (visibleIntervals is {Count: > 0})
			{
				monthsViewTimeGridResult = monthsViewTimeGrid.Calculate(visibleIntervals, columnsCount, VisibleWeeksCount);
				SetVisibleDays(monthsViewTimeGridResult.VisibleDays);
			}

			// These are set before any child is measured, because children bound to TotalDays and
			// WeeksCount read them during their own measure.
			MonthsViewInternalProperties.SetTotalDays(this,
				monthsViewTimeGridResult.TotalDays);
			MonthsViewInternalProperties.SetWeeksCount(this,
				monthsViewTimeGridResult.WeeksCount);
			UpdateDaysInThePastIfNecessary(monthsViewTimeGridResult.VisibleDays);

			var weeksCount = MonthsViewInternalProperties.GetWeeksCount(this);
			// Read again instead of reusing the earlier value, so any change made by the steps
			// above is picked up before the column layout is computed.
			columnsCount = TimePanelProperties.GetColumnsCount(this);
			var horizontalLayoutCalculations =
				this.horizontalLayoutCalculations.Calculate(availableSize.Width, columnsCount);
			ScheduleViewProperties.SetHorizontalLayoutCalculations(this, horizontalLayoutCalculations);


			var displayDayOfWeekNames = MonthsViewInternalProperties.GetDisplayDayOfWeekNames(this);
			var displayDayNumbers = MonthsViewInternalProperties.GetDisplayDayNumbers(this);

			header.Visibility = displayDayOfWeekNames ? Visibility.Visible : Visibility.Collapsed;
			// Infinite height lets the header report its natural height. For example, with height
			// 600 and a visible header, 570 is left for the weeks.
			header.Measure(new Size(availableSize.Width,
				double.PositiveInfinity));
			var daysOfWeekHeaderHeight = header.DesiredSize.Height;
			var maxAvailableHeight = availableSize.Height - daysOfWeekHeaderHeight;

			// The virtual step sets the vertical layout and measures the appointments host; the
			// other layers are measured afterwards with the size it returns.
			var (appointmentsAvailableSize, thisAvailableSize) =
				MeasureMonthsViewAppointments(availableSize, maxAvailableHeight, weeksCount, daysOfWeekHeaderHeight);

			monthsViewItems.Visibility = displayDayNumbers ? Visibility.Visible : Visibility.Collapsed;
			monthsViewItems.Measure(appointmentsAvailableSize);

			monthsViewTodayDecorationPanel.Measure(appointmentsAvailableSize);
			// Vertical lines get the header height added back because ArrangeOverride places them
			// over the full rectangle, including the header.
			verticalLinesPanel.Measure(new Size(appointmentsAvailableSize.Width,
				appointmentsAvailableSize.Height + daysOfWeekHeaderHeight));
			horizontalLinesPanel.Measure(appointmentsAvailableSize);
			selectionPanel.Measure(appointmentsAvailableSize);
			resizeHighlightPanel.Measure(appointmentsAvailableSize);
			daysInThePastHighlightPanel.Measure(appointmentsAvailableSize);
			// The panel asks for the whole available size, whatever its children desire.
			return thisAvailableSize;
		}

		/// <summary>
		/// Clamps the height at 0, for example when the header is taller than the available space.
		/// It publishes VerticalLayoutCalculations before measuring the host, so bound appointment
		/// panels see rows matching this pass, and it returns the incoming size unchanged.
		/// </summary>
		protected virtual (Size appointmentsPanelAvailableSize, Size thisAvailableSize) MeasureMonthsViewAppointments
			(Size availableSize,
				double maxAvailableAppointmentPanelHeight,
				int weeksCount,
				double daysOfWeekHeaderHeightPixelSnapped)
		{
			var verticalLayoutCalculations =
				VerticalLayoutCalculations.Calculate(Math.Max(0, maxAvailableAppointmentPanelHeight), weeksCount);
			var appointmentsPanelAvailableSize =
				new Size(availableSize.Width, Math.Max(0, maxAvailableAppointmentPanelHeight));

			ScheduleViewProperties.SetVerticalLayoutCalculations(this, verticalLayoutCalculations);

			monthsViewAppointmentsHost.Measure(appointmentsPanelAvailableSize);
			var thisAvailableSize = availableSize;

			var result =
				(appointmentsAvailableSize: appointmentsPanelAvailableSize, thisAvailableSize: thisAvailableSize);
			return result;
		}

		/// <summary>
		/// Virtual so subclasses can adjust the visible days before they are stored in the attached
		/// property.
		/// </summary>
		protected virtual void SetVisibleDays(IReadOnlyList<DateTimeSpan>? visibleDays)
		{
			MonthsViewInternalProperties.SetVisibleDays(this, visibleDays);
		}

		/// <summary>
		/// Builds at most one span, from the first visible start up to the start of the first day
		/// that ends after today. For example, with days Mon 1 to Sun 7 and today Thu 4, Wed 3 ends
		/// at Thu 4 00:00, which is not after today, so the span is Mon 1 to Thu 4. If every day
		/// lies in the past, the span ends at the last day's End.
		/// </summary>
		private void UpdateDaysInThePastIfNecessary(IReadOnlyList<DateTimeSpan>? visibleDays)
		{
			if (daysInThePastHighlightPanel != null)
			{
				daysBeforeToday.Clear();
				var today = DateTime.Today;
				if (visibleDays is {Count: > 0})
				{
					if (visibleDays[0].Start < today)
					{
						var start = visibleDays[0].Start;
						var end = visibleDays[^1].End;
						foreach (var interval in visibleDays)
						{
							// whole day highlighted
							if (interval.End > today)
							{
								end = interval.Start;
								break;
							}
						}

						daysBeforeToday.Add(new DateTimeSpan(start, end));
					}
				}

				// Assigning only when the periods differ avoids resetting the panel on every
				// measure; a null current value is always replaced, possibly with an empty list.
				if (daysInThePastHighlightPanel.HighlightPeriods == null ||
					!daysInThePastHighlightPanel.HighlightPeriods.SequenceEqual(daysBeforeToday))
				{
					daysInThePastHighlightPanel.HighlightPeriods = daysBeforeToday.ToList();
				}
			}
		}

		#endregion

		#region Arrange

		/// <summary>
		/// For example, height 600 with a 30-pixel header gives the layers the rectangle (0, 30,
		/// width, 570). Vertical lines alone span the full height, so they also run through the
		/// header.
		/// </summary>
		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			var noHeaderArrangeRect = new Rect(0, header.DesiredSize.Height, arrangeBounds.Width,
				Math.Max(0, arrangeBounds.Height - header.DesiredSize.Height));
			var completeArrangeRect = new Rect(0, 0, arrangeBounds.Width, arrangeBounds.Height);

			verticalLinesPanel.Arrange(completeArrangeRect);
			header.Arrange(new Rect(0, 0, arrangeBounds.Width, header.DesiredSize.Height));
			horizontalLinesPanel.Arrange(noHeaderArrangeRect);
			monthsViewItems.Arrange(noHeaderArrangeRect);
			monthsViewAppointmentsHost.Arrange(GetMonthsViewAppointmentsRect(noHeaderArrangeRect));
			selectionPanel.Arrange(noHeaderArrangeRect);
			resizeHighlightPanel.Arrange(noHeaderArrangeRect);
			monthsViewTodayDecorationPanel.Arrange(noHeaderArrangeRect);
			daysInThePastHighlightPanel.Arrange(noHeaderArrangeRect);
			return arrangeBounds;
		}

		/// <summary>
		/// Virtual so a subclass can place the appointments host inside a different rectangle of
		/// the area below the header.
		/// </summary>
		protected virtual Rect GetMonthsViewAppointmentsRect(Rect noHeaderArrangeRect)
		{
			return noHeaderArrangeRect;
		}

		/// <summary>
		/// Returns DateTimeSpan.Null when the time service reports week index -1 for the span;
		/// otherwise it returns day 0 of the week that contains it.
		/// </summary>
		protected DateTimeSpan FirstWeekDayAtSpan(DateTimeSpan span)
		{
			var result = DateTimeSpan.Null;
			var weekIndex = monthsViewTimeGrid.GetWeekIndexAtSpan(span);
			if (weekIndex != -1)
			{
				result = monthsViewTimeGrid.GetDayTimeSpan(weekIndex, 0);
			}

			return result;
		}

		#endregion

		#region Invalidate Methods

		/// <summary>
		/// The null-conditional makes this do nothing before the first measure has created the
		/// decoration panel.
		/// </summary>
		internal void InvalidateTodayDecoration()
		{
			monthsViewTodayDecorationPanel?.InvalidateMeasure();
		}

		#endregion
	}
}
