/*
 * Lays out the find text input and an optional replace text input, each with its history list, and
 * exposes all of them as bindable dependency properties. Pressing Enter in the find box raises the
 * bubbling SearchInvoked routed event, and pressing Enter in the replace box raises
 * ReplaceInvoked. An enclosing element can therefore react without a direct reference to this
 * control. ReplaceVisibility lets a host hide the replace part, and it starts Visible.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
	public partial class FindReplaceInnerControl : UserControl
	{
		public static readonly DependencyProperty FindTextProperty = 
			DependencyProperty.Register("FindText", typeof(string), typeof(FindReplaceInnerControl), new PropertyMetadata(string.Empty));

		/// <summary>
		/// This default list is one object shared by every instance that leaves the property unset;
		/// the same holds for ReplaceTextItems.
		/// </summary>
		public static readonly DependencyProperty FindTextItemsProperty =
			DependencyProperty.Register("FindTextItems", typeof(IEnumerable), typeof(FindReplaceInnerControl), new PropertyMetadata(new System.ComponentModel.BindingList<string>()));

		public static readonly DependencyProperty ReplaceTextProperty =
			DependencyProperty.Register("ReplaceText", typeof(string), typeof(FindReplaceInnerControl), new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty ReplaceTextItemsProperty =
			DependencyProperty.Register("ReplaceTextItems", typeof(IEnumerable), typeof(FindReplaceInnerControl), new PropertyMetadata(new System.ComponentModel.BindingList<string>()));

		public static readonly DependencyProperty ReplaceVisibilityProperty =
			DependencyProperty.Register("ReplaceVisibility", typeof(Visibility), typeof(FindReplaceInnerControl), new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Bubble routing sends the event from this control up through its ancestors, and any of
		/// them can attach a handler for SearchInvoked.
		/// </summary>
		public static readonly RoutedEvent SearchInvokedEvent =
			EventManager.RegisterRoutedEvent("SearchInvoked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FindReplaceInnerControl));

		public static readonly RoutedEvent ReplaceInvokedEvent =
			EventManager.RegisterRoutedEvent("ReplaceInvoked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FindReplaceInnerControl));

		/// <summary>
		/// The CLR event wraps the routed event, so handlers added here or in XAML go into the same
		/// routed handler store.
		/// </summary>
		public event RoutedEventHandler SearchInvoked
		{
			add { AddHandler(SearchInvokedEvent, value);   }
			remove { RemoveHandler(SearchInvokedEvent, value); }
		}

		public event RoutedEventHandler ReplaceInvoked
		{
			add { AddHandler(ReplaceInvokedEvent, value); }
			remove { RemoveHandler(ReplaceInvokedEvent, value); }
		}

		public FindReplaceInnerControl()
		{
			InitializeComponent();
		}

		public IEnumerable FindTextItems
		{
			get { return (IEnumerable)GetValue(FindTextItemsProperty); }
			set	{ SetValue(FindTextItemsProperty, value); }
		}

		public string FindText
		{
			get { return (string)GetValue(FindTextProperty); }
			set { SetValue(FindTextProperty, value); }
		}

		public string ReplaceText
		{
			get { return (string)GetValue(ReplaceTextProperty); }
			set { SetValue(ReplaceTextProperty, value); }
		}

		public IEnumerable ReplaceTextItems
		{
			get { return (IEnumerable)GetValue(ReplaceTextItemsProperty); }
			set { SetValue(ReplaceTextItemsProperty, value); }
		}

		public Visibility ReplaceVisibility
		{
			get { return (Visibility)GetValue(ReplaceVisibilityProperty); }
			set { SetValue(ReplaceVisibilityProperty, value); }
		}

		private void xFindText_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				RoutedEventArgs newEventArgs = new RoutedEventArgs(SearchInvokedEvent);
				RaiseEvent(newEventArgs);
				// Marking the key as handled stops later KeyDown handlers on the bubble route from
				// acting on the same Enter press, unless they registered for handled events too.
				e.Handled = true;
			}
		}

		private void xReplaceText_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				// Same pattern as the find box, with ReplaceInvoked as the event raised.
				RoutedEventArgs newEventArgs = new RoutedEventArgs(ReplaceInvokedEvent);
				RaiseEvent(newEventArgs);
				e.Handled = true;
			}
		}
	}
}
