/*
 * Registers five attached dependency properties that months-view panels and their child elements
 * read and write, each with a typed getter and setter. Every property is flagged AffectsMeasure
 * and AffectsArrange, so a change relayouts the element it is set on. Setters use SetCurrentValue,
 * which changes the effective value without removing a binding already on the element.
 * DayHeaderMonthsView relies on this when it binds the two Display flags one-way onto its
 * appointments elements.
 */
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

/// <summary>
/// Define internal attached properties for decoupling the MonthsView panel from other internal controls
/// </summary>
internal static class MonthsViewInternalProperties
{
	#region TotalDays

	// Using a DependencyProperty as the backing store for TotalDays.  This enables animation, styling, binding, etc...
	internal static readonly DependencyProperty TotalDaysProperty = DependencyProperty.RegisterAttached(
		"TotalDays",
		typeof(int),
		typeof(MonthsViewInternalProperties),
		new FrameworkPropertyMetadata(0,
			FrameworkPropertyMetadataOptions.AffectsMeasure |
			FrameworkPropertyMetadataOptions.AffectsArrange)
	);

	/// <summary>
	/// Returns 0, the registered default, when no value has been set.
	/// </summary>
	internal static int GetTotalDays(DependencyObject obj)
	{
		return (int)obj.GetValue(TotalDaysProperty);
	}

	internal static void SetTotalDays(DependencyObject obj, int value)
	{
		obj.SetCurrentValue(TotalDaysProperty, value);
	}

	#endregion TotalDays

	#region WeeksCount

	public static readonly DependencyProperty WeeksCountProperty = DependencyProperty.RegisterAttached(
		"WeeksCount",
		typeof(int),
		typeof(MonthsViewInternalProperties),
		new FrameworkPropertyMetadata(0,
			FrameworkPropertyMetadataOptions.AffectsMeasure |
			FrameworkPropertyMetadataOptions.AffectsArrange)
	);

	public static int GetWeeksCount(DependencyObject obj)
	{
		return (int)obj.GetValue(WeeksCountProperty);
	}

	public static void SetWeeksCount(DependencyObject obj, int value)
	{
		obj.SetCurrentValue(WeeksCountProperty, value);
	}

	#endregion WeeksCount

	#region VisibleDays

	/// <summary>
	/// The default is one empty sequence shared by every element with no value set, so those
	/// elements report no visible days.
	/// </summary>
	public static readonly DependencyProperty VisibleDaysProperty = DependencyProperty.RegisterAttached(
		"VisibleDays",
		typeof(IReadOnlyList<DateTimeSpan>),
		typeof(MonthsViewInternalProperties),
		new FrameworkPropertyMetadata(
			Enumerable.Empty<DateTimeSpan>(),
			FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
			OnVisibleDaysPropertyChanged)
	);

	public static IReadOnlyList<DateTimeSpan> GetVisibleDays(DependencyObject obj)
	{
		return (IReadOnlyList<DateTimeSpan>)obj.GetValue(VisibleDaysProperty);
	}

	public static void SetVisibleDays(DependencyObject obj, IReadOnlyList<DateTimeSpan> value)
	{
		obj.SetCurrentValue(VisibleDaysProperty, value);
	}

	/// <summary>
	/// Does no work; relayout on change comes from the metadata flags, not from this callback.
	/// </summary>
	private static void OnVisibleDaysPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// Nothing to do here.
	}

	#endregion VisibleDays

	
	#region DisplayDayOfWeekNames
	/// <summary>
	/// Defaults to true, so day-of-week names are shown unless turned off.
	/// </summary>
	public static readonly DependencyProperty DisplayDayOfWeekNamesProperty = DependencyProperty.RegisterAttached(
		"DisplayDayOfWeekNames",
		typeof(bool),
		typeof(MonthsViewInternalProperties),
		new FrameworkPropertyMetadata(true, 
			FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, 
			OnDisplayDayOfWeekNamesPropertyChanged));

	public static bool GetDisplayDayOfWeekNames(DependencyObject obj)
	{
		return (bool) obj.GetValue(DisplayDayOfWeekNamesProperty);
	}

	public static void SetDisplayDayOfWeekNames(DependencyObject obj, bool value)
	{
		obj.SetCurrentValue(DisplayDayOfWeekNamesProperty, value);
	}

	private static void OnDisplayDayOfWeekNamesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// Nothing to do here.
	}
	#endregion DisplayDayOfWeekNames

	#region DisplayDayNumbers
	/// <summary>
	/// Defaults to true. DayHeaderMonthsView reads this flag to reserve a 30-pixel top margin above
	/// its appointments, so setting it false removes that margin.
	/// </summary>
	public static readonly DependencyProperty DisplayDayNumbersProperty = DependencyProperty.RegisterAttached(
		"DisplayDayNumbers",
		typeof(bool),
		typeof(MonthsViewInternalProperties),
		new FrameworkPropertyMetadata(true, 
			FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, 
			OnDisplayDayNumbersPropertyChanged));

	public static bool GetDisplayDayNumbers(DependencyObject obj)
	{
		return (bool) obj.GetValue(DisplayDayNumbersProperty);
	}

	public static void SetDisplayDayNumbers(DependencyObject obj, bool value)
	{
		obj.SetCurrentValue(DisplayDayNumbersProperty, value);
	}

	/// <summary>
	/// Does no work, like the other change callbacks here.
	/// </summary>
	private static void OnDisplayDayNumbersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// Nothing to do here.
	}
	#endregion DisplayDayNumbers
}
