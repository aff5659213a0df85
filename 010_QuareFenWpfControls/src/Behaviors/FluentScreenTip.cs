/*
 * Attached properties that turn a title, description, image and alignment flag into a Fluent
 * ScreenTip tooltip. Every property except AdjustNoRibbonPlacement shares one change callback. On
 * a ScreenTip that callback copies the attached values onto the tip's own properties. On any other
 * UIElement it builds, reuses or removes that element's ToolTip from the current attached values.
 * AdjustNoRibbonPlacement has its own callback, which acts only when the value becomes true.
 */
using Fluent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls.Behaviors
{
	public class FluentScreenTip
	{
		/// <summary>
		/// Title and Description together decide whether the element gets a tooltip at all; with
		/// their empty defaults it gets none.
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.RegisterAttached("Title",
				typeof(string),
				typeof(FluentScreenTip),
				new PropertyMetadata(string.Empty, OnInfoChanged));

		public static string GetTitle(DependencyObject obj)
		{
			return (string)obj.GetValue(TitleProperty);
		}

		public static void SetTitle(
			DependencyObject obj,
			string value)
		{
			obj.SetValue(TitleProperty, value);
		}

		public static readonly DependencyProperty DescriptionProperty =
			DependencyProperty.RegisterAttached("Description",
				typeof(string),
				typeof(FluentScreenTip),
				new PropertyMetadata(string.Empty, OnInfoChanged));

		public static string GetDescription(DependencyObject obj)
		{
			return (string)obj.GetValue(DescriptionProperty);
		}

		public static void SetDescription(
			DependencyObject obj,
			string value)
		{
			obj.SetValue(DescriptionProperty, value);
		}

		/// <summary>
		/// Defaults to true, so tips are ribbon aligned unless this is set to false.
		/// </summary>
		public static readonly DependencyProperty IsRibbonAlignedProperty =
			DependencyProperty.RegisterAttached("IsRibbonAligned",
				typeof(bool),
				typeof(FluentScreenTip),
				new PropertyMetadata(true, OnInfoChanged));

		public static bool GetIsRibbonAligned(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsRibbonAlignedProperty);
		}

		public static void SetIsRibbonAligned(
			DependencyObject obj,
			bool value)
		{
			obj.SetValue(IsRibbonAlignedProperty, value);
		}

		public static readonly DependencyProperty ImageProperty =
			DependencyProperty.RegisterAttached(nameof(Image),
				typeof(ImageSource),
				typeof(FluentScreenTip),
				new PropertyMetadata(null, OnInfoChanged));

		public static ImageSource GetImage(DependencyObject obj)
		{
			return (ImageSource)obj.GetValue(ImageProperty);
		}

		public static void SetImage(
			DependencyObject obj,
			ImageSource value)
		{
			obj.SetValue(ImageProperty, value);
		}

		public static readonly DependencyProperty AdjustNoRibbonPlacementProperty =
			DependencyProperty.RegisterAttached("AdjustNoRibbonPlacement",
				typeof(bool),
				typeof(FluentScreenTip),
				new PropertyMetadata(false, OnAdjustNoRibbonPlacementChanged));

		public static bool GetAdjustNoRibbonPlacement(DependencyObject obj)
		{
			return (bool)obj.GetValue(AdjustNoRibbonPlacementProperty);
		}

		public static void SetAdjustNoRibbonPlacement(DependencyObject obj, bool value)
		{
			obj.SetValue(AdjustNoRibbonPlacementProperty, value);
		}

		/// <summary>
		/// All four values are read again, not only the one that changed, so the target always
		/// matches the full set of attached values. Objects that are neither a ScreenTip nor a
		/// UIElement are ignored.
		/// </summary>
		private static void OnInfoChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			if (d is ScreenTip screenTip)
			{
				screenTip.Title = GetTitle(screenTip);
				screenTip.Text = GetDescription(screenTip);
				screenTip.Image = GetImage(screenTip);
				screenTip.IsRibbonAligned = GetIsRibbonAligned(screenTip);
			}
			else if (d is UIElement element)
			{
				UpdateScreenTip(element);
			}
		}

		/// <summary>
		/// Example: Title "Save" with an empty Description still produces a tip, and both empty
		/// clear the ToolTip whatever it held. A ToolTip that is not a ScreenTip, such as a plain
		/// string, is replaced by a new ScreenTip rather than edited.
		/// </summary>
		private static void UpdateScreenTip(UIElement element) 
		{
			var description = GetDescription(element);
			var title = GetTitle(element);

			// Image and IsRibbonAligned alone never create a tip; they are applied only when there
			// is text.
			if (!string.IsNullOrEmpty(title) || !string.IsNullOrEmpty(description))
			{
				var screenTip = (ToolTipService.GetToolTip(element) as ScreenTip);
				if (screenTip == null)
				{
					screenTip = new ScreenTip();
					screenTip.IsRibbonAligned = false;
				}

				screenTip.Title = title;
				screenTip.Text = description;
				screenTip.Image = GetImage(element);
				screenTip.IsRibbonAligned = GetIsRibbonAligned(element);

				// When an existing ScreenTip was reused, this sets the same instance back.
				ToolTipService.SetToolTip(element, screenTip);
			}
			else
			{
				ToolTipService.SetToolTip(element, null);
			}
		}

		/// <summary>
		/// Setting the value back to false does nothing here, so a placement change already made
		/// stays in place.
		/// </summary>
		private static void OnAdjustNoRibbonPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is bool newValue && newValue)
			{
				d.AdjustNoRibbonPlacement();
			}
		}
	}
}
