/*
 * Attached properties that hold styling values for a Fluent split button: a style for its toggle
 * part, separate corner radii for the button part and the triangle part, and a partial-disable
 * flag. None of them has a change callback, so setting one only stores the value on the element
 * for whatever binds to it or reads it.
 */
using System.Windows;

namespace QuareFen.Wpf.Controls.Behaviors
{
	public class FluentSplitButtonAttachedProperties
	{
		/// <summary>
		/// The cast picks the PropertyMetadata constructor that takes a callback, so no default
		/// value is given and the default is null.
		/// </summary>
		public static readonly DependencyProperty ToggleButtonStyleProperty =
			DependencyProperty.RegisterAttached(
				"ToggleButtonStyle",
				typeof(Style),
				typeof(FluentSplitButtonAttachedProperties),
				new PropertyMetadata((PropertyChangedCallback)null));

		public static Style GetToggleButtonStyle(DependencyObject obj)
		{
			return (Style)obj.GetValue(ToggleButtonStyleProperty);
		}

		public static void SetToggleButtonStyle(DependencyObject obj, Style value)
		{
			obj.SetValue(ToggleButtonStyleProperty, value);
		}

		/// <summary>
		/// Both radii default to zero, which means square corners, until a style or element sets
		/// them.
		/// </summary>
		public static readonly DependencyProperty ButtonPartCornerRadiusProperty =
			DependencyProperty.RegisterAttached(
				"ButtonPartCornerRadius",
				typeof(CornerRadius),
				typeof(FluentSplitButtonAttachedProperties),
				new PropertyMetadata(new CornerRadius(0)));

		public static CornerRadius GetButtonPartCornerRadius(DependencyObject obj)
		{
			return (CornerRadius)obj.GetValue(ButtonPartCornerRadiusProperty);
		}

		public static void SetButtonPartCornerRadius(DependencyObject obj, CornerRadius value)
		{
			obj.SetValue(ButtonPartCornerRadiusProperty, value);
		}

		public static readonly DependencyProperty TrianglePartCornerRadiusProperty =
			DependencyProperty.RegisterAttached(
				"TrianglePartCornerRadius",
				typeof(CornerRadius),
				typeof(FluentSplitButtonAttachedProperties),
				new PropertyMetadata(new CornerRadius(0)));

		public static CornerRadius GetTrianglePartCornerRadius(DependencyObject obj)
		{
			return (CornerRadius)obj.GetValue(TrianglePartCornerRadiusProperty);
		}

		public static void SetTrianglePartCornerRadius(DependencyObject obj, CornerRadius value)
		{
			obj.SetValue(TrianglePartCornerRadiusProperty, value);
		}

		/// <summary>
		/// Registered without metadata, so the default is false.
		/// </summary>
		public static readonly DependencyProperty AllowPartialDisableProperty =
			DependencyProperty.RegisterAttached(
				"AllowPartialDisable",
				typeof(bool),
				typeof(FluentSplitButtonAttachedProperties));

		public static bool GetAllowPartialDisable(DependencyObject obj)
		{
			return (bool)obj.GetValue(AllowPartialDisableProperty);
		}

		public static void SetAllowPartialDisable(DependencyObject obj, bool value)
		{
			obj.SetValue(AllowPartialDisableProperty, value);
		}
	}
}
