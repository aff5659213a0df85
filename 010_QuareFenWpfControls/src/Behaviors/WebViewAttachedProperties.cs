/*
 * Makes a WebView hide itself when the nearest enclosing ScrollViewer overflows horizontally.
 * Setting the attached bool to true subscribes a handler to that ScrollViewer's SizeChanged event
 * and stores the handler in a weak table keyed by the view. Setting it to false unsubscribes that
 * stored handler.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls.Behaviors
{
	public class WebViewAttachedProperties
	{
		/// <summary>
		/// Web view will collapse when it is cut off
		/// </summary>
		public static readonly DependencyProperty CollapseWhenCutProperty = DependencyProperty.RegisterAttached(
			"CollapseWhenCut", typeof(bool), typeof(WebViewAttachedProperties),
			new PropertyMetadata(false, OnCollapseWhenCutChanged));

		/// <summary>
		/// Keeps the exact delegate that was subscribed, so it can be removed later; the weak keys
		/// do not keep views alive.
		/// </summary>
		private static readonly ConditionalWeakTable<WebView, SizeChangedEventHandler> SizeChangedHandlers = new();

		public static bool GetCollapseWhenCut(DependencyObject obj)
		{
			return (bool)obj.GetValue(CollapseWhenCutProperty);
		}

		public static void SetCollapseWhenCut(DependencyObject obj, bool value)
		{
			obj.SetValue(CollapseWhenCutProperty, value);
		}

		private static void OnCollapseWhenCutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not WebView webView)
			{
				return;
			}

			var sv = webView.FindParent<ScrollViewer>(false);
			// Without an enclosing ScrollViewer, changing the property does nothing.
			if (sv is null)
			{
				return;
			}

			if ((bool)e.NewValue)
			{
				// The lambda captures the view, because the event's sender is the ScrollViewer.
				SizeChangedEventHandler handler = (s, args) => Sv_SizeChanged(s, args, webView);
				SizeChangedHandlers.AddOrUpdate(webView, handler);
				sv.SizeChanged += handler;
				return;
			}

			if (SizeChangedHandlers.TryGetValue(webView, out var oldHandler))
			{
				sv.SizeChanged -= oldHandler;
				SizeChangedHandlers.Remove(webView);
			}
		}

		private static void Sv_SizeChanged(object sender, SizeChangedEventArgs e, WebView webView)
		{
			// Only a width change that leaves ScrollableWidth above 0 collapses the view, for
			// example 40. Any other size change, such as a height-only one, shows it again.
			webView.Visibility = e.WidthChanged && sender is ScrollViewer { ScrollableWidth: > 0 }
				? Visibility.Collapsed
				: Visibility.Visible;
		}
	}
}
