/*
 * Behavior that forwards its TooltipTitle to FluentScreenTip.Title on the element it is attached
 * to, and that in turn builds the element's ScreenTip tooltip.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;

namespace QuareFen.Wpf.Controls.Behaviors
{
	public class FluentTooltipTitleBehavior : Behavior<FrameworkElement>
	{
		public string TooltipTitle
		{
			get { return (string)GetValue(TooltipTitleTextProperty); }
			set { SetValue(TooltipTitleTextProperty, value); }
		}

		public static readonly DependencyProperty TooltipTitleTextProperty =
			DependencyProperty.Register(
				nameof(TooltipTitle),
				typeof(string),
				typeof(FluentTooltipTitleBehavior),
				new PropertyMetadata(string.Empty, OnTooltipChanged));

		/// <summary>
		/// A change made before the behavior is attached has no element to go to and is skipped;
		/// OnAttached copies the value once there is one.
		/// </summary>
		private static void OnTooltipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is FluentTooltipTitleBehavior tooltip &&
				tooltip.AssociatedObject is not null)
			{
				FluentScreenTip.SetTitle(tooltip.AssociatedObject, (string)e.NewValue);
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			FluentScreenTip.SetTitle(AssociatedObject, TooltipTitle);
		}
	}
}
