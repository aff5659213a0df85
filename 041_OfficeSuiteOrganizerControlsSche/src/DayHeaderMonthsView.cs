using OfficeSuite.Organizer.Common;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuareFen.Diagnostics;

namespace OfficeSuite.Organizer.Controls.ScheduleView;


/// <summary>
/// Month-grid panel in DaysViewHeader mode. It is a single-week strip, and its appointments sit
/// below an optional 30 pixel day-number band.
/// </summary>
internal class DayHeaderMonthsView : MonthsViewPanel
{
	private DaysViewMonthsViewAppointmentsHost? appointmentsHost;
	private readonly EditOccurrenceHandler? editOccurrenceHandler;
	private MonthsViewHeaderScrollbar? externalScrollbar;

	public DayHeaderMonthsView(
		ObservableCollection<Occurrence> items,
		ItemContainerGenerator<int, Border>.DetachedItemContainerCollection
			verticalLinesItemContainers,
		ItemContainerGenerator<int, Border>.DetachedItemContainerCollection
			horizontalLinesItemContainers,
		ItemContainerGenerator<DayOfWeekItem, DayOfWeekLabelContainer>.
			DetachedItemContainerCollection
			daysOfWeekHeaderItemContainers,
		ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection
			selectionItemContainers,
		ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.
			DetachedItemContainerCollection
			appointmentsContainers,
		IOccurrenceIdGenerator occurrenceIdGenerator, EditOccurrenceHandler editOccurrenceHandler)
		: base(
			MonthsViewMode.DaysViewHeader,
			items,
			verticalLinesItemContainers,
			horizontalLinesItemContainers,
			daysOfWeekHeaderItemContainers,
			selectionItemContainers,
			appointmentsContainers,
			occurrenceIdGenerator)
	{
		this.editOccurrenceHandler = editOccurrenceHandler;
		VisibleWeeksCount = 1;		
	}

	protected override MonthsViewAppointments CreateMonthsViewAppointments(
		IMonthsViewTimeService monthsViewTimeService,
		ObservableCollection<Occurrence> items,
		ITimeSpanHitTest timeSpanHitTest,
		ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection
			appointmentsContainers)
	{
		MonthsViewAppointments monthsViewAppointments = new(monthsViewTimeService, items, timeSpanHitTest,
			appointmentsContainers, editOccurrenceHandler);

		// One-way bindings keep the appointments element on the same day-name and day-number
		// settings as this panel.
		monthsViewAppointments.SetBinding(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty,
			new Binding() { Source = this, Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty), Mode = BindingMode.OneWay });
		
		monthsViewAppointments.SetBinding(MonthsViewInternalProperties.DisplayDayNumbersProperty,
			new Binding() { Source = this, Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayNumbersProperty), Mode = BindingMode.OneWay });

		return monthsViewAppointments;
	}

	/// <summary>
	/// Whatever value is requested, this view shows exactly one week. The measure pass asserts the
	/// same.
	/// </summary>
	protected internal override int VisibleWeeksCountCoerceValue(int value)
	{
		return 1;
	}

	/// <summary>
	/// Defines the top margin of months view appointments arranger slots to account for placing the 30 pixels height header with day numbers.
	/// </summary>
	private double GetOccurrenceSegmentArrangerSlotsTopMargin()
	{
		// this is needed to place the occurrences below the headers of the Daysview (Day and Days) (only accounted by this month view - which is used in the DaysViewHeader)
		double otherElementsHeight = 0;
		// When day numbers are hidden, no band is reserved and appointments start at the top.
		if (MonthsViewInternalProperties.GetDisplayDayNumbers(this))
		{
			otherElementsHeight = DevicePixelSnap.SnapValue(30);
		}
		
		return otherElementsHeight;
	}

	/// <summary>
	/// Returns the size given to the appointments and the total size this view asks for.
	/// </summary>
	protected override (Size appointmentsPanelAvailableSize, Size thisAvailableSize) MeasureMonthsViewAppointments(
		Size availableSize, double maxAvailableAppointmentPanelHeight,
		int weeksCount, double daysOfWeekHeaderHeightPixelSnapped)
	{
		Size usedAvailableSize = availableSize;
		Size monthsViewAppointmentsMaxSize = new Size();
		
		// needed to place the occurrences below the 30 pixels height header with day numbers (only accounted by this month view - which is used in the DaysViewHeader)
		double otherElementsHeight = GetOccurrenceSegmentArrangerSlotsTopMargin();

		// With unbounded height, the host's own desired height sets the row height. The used
		// height adds the day-of-week header and the day-number band. For example, a host height
		// of 120, a header of 20 and a band of 30 give 170.
		if (double.IsInfinity(availableSize.Height))
		{
			// Set an estimate on availableSize.Height: if weeksCount equals 0, then override the actual height to 0.
			if (weeksCount > 0)
			{
				DebugHelper.Assert(weeksCount == 1, "Only one week is supported for MonthsViewMode.DaysViewHeader");
				appointmentsHost!.Measure(new Size(availableSize.Width, double.PositiveInfinity));
			
				// Daysview arranger slots appointments (weeks) will have infinite height, no need to account for them
				ILayoutCalculations verticalLayoutCalculationsForInfinityHeight = VerticalLayoutCalculations.Calculate(Math.Max(0.0d, appointmentsHost!.DesiredSize.Height), weeksCount);
				ScheduleViewProperties.SetVerticalLayoutCalculations(this, verticalLayoutCalculationsForInfinityHeight);

				monthsViewAppointmentsMaxSize = appointmentsHost.DesiredSize;
				
				usedAvailableSize = new Size(availableSize.Width, monthsViewAppointmentsMaxSize.Height + daysOfWeekHeaderHeightPixelSnapped + otherElementsHeight);
			}
			else
			{
				// With no weeks, the view asks for zero size.
				usedAvailableSize = new Size();
			}

		}
		else
		{
			// With a bounded height, the single row gets the whole panel height. The host is
			// measured with the band removed, clamped at zero. For example, 200 - 30 = 170.
			ILayoutCalculations verticalLayoutCalculations = VerticalLayoutCalculations.Calculate(Math.Max(0.0d, maxAvailableAppointmentPanelHeight), weeksCount);
			monthsViewAppointmentsMaxSize = new Size(availableSize.Width, Math.Max(0.0d, maxAvailableAppointmentPanelHeight));
			ScheduleViewProperties.SetVerticalLayoutCalculations(this, verticalLayoutCalculations);

			// Measure with all available space for all the weeks to be displayed (can't change the visible weeks in this DaysView header month view 
			appointmentsHost!.Measure(new Size(monthsViewAppointmentsMaxSize.Width, Math.Max(0.0d, monthsViewAppointmentsMaxSize.Height - otherElementsHeight)));
		}

		return (monthsViewAppointmentsMaxSize, usedAvailableSize);
	}


	protected override UIElement CreateMonthsViewAppointmentsHost(MonthsViewAppointments monthsViewAppointments)
	{
		appointmentsHost = new DaysViewMonthsViewAppointmentsHost(monthsViewAppointments);
		// The host starts with a row at offset 0 of effectively unlimited length, so it can be
		// measured without a height limit.
		ScheduleViewProperties.SetVerticalLayoutCalculations(appointmentsHost, VerticalLayoutCalculationsForInfinityHeight.Instance);
		// The scrollbar is read only here. A scrollbar attached after the host exists does not
		// reach that host.
		appointmentsHost.AttachExternalScrollBar(this.externalScrollbar);

		appointmentsHost.SetBinding(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty,
			new Binding() { Source = this, Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayOfWeekNamesProperty), Mode = BindingMode.OneWay });
		
		appointmentsHost.SetBinding(MonthsViewInternalProperties.DisplayDayNumbersProperty,
			new Binding() { Source = this, Path = new PropertyPath(MonthsViewInternalProperties.DisplayDayNumbersProperty), Mode = BindingMode.OneWay });
		
		return appointmentsHost;
	}
	
	/// <summary>
	/// Arrange the monthsViewAppointments element so that it does not overlap with the days header (the one that has month details - name and year and the one with day numbers)
	/// </summary>
	/// <param name="noHeaderArrangeRect">The appointments coordinates as they were provided by arrange panel base method (no consideration for header)</param>
	/// <returns></returns>
	protected override Rect GetMonthsViewAppointmentsRect(Rect noHeaderArrangeRect)
	{
		// Moves the rect down by the band and shrinks it by the same amount, clamped at zero. For
		// example, Y 20 and height 100 become Y 50 and height 70.
		double topMargin = GetOccurrenceSegmentArrangerSlotsTopMargin();
		return new Rect(noHeaderArrangeRect.X, noHeaderArrangeRect.Y + topMargin, 
				noHeaderArrangeRect.Width, Math.Max(0, noHeaderArrangeRect.Height - topMargin));
	}

	public void AttachExternalScrollBar(MonthsViewHeaderScrollbar scrollbar)
	{
		this.externalScrollbar = scrollbar;
	}

	/// <summary>
	/// This layout calculations are useful when we mesure the appointmentsHost with infinte height on our height header month view
	/// </summary>
	private class VerticalLayoutCalculationsForInfinityHeight : ILayoutCalculations
	{
		/// <summary>
		/// Only indexes up to 1 are accepted. A large finite length keeps offset plus length finite
		/// while allowing unbounded height.
		/// </summary>
		public double GetLength(int index)
		{
			if (index > 1)
				throw new ArgumentOutOfRangeException(nameof(index));

			return 999999999d;
		}

		/// <summary>
		/// Every row starts at 0.
		/// </summary>
		public double GetOffset(int index)
		{
			return 0;
		}

		public static ILayoutCalculations Instance { get; } = new VerticalLayoutCalculationsForInfinityHeight();
    }
}
