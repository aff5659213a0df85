namespace MiraLor;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls;

public class ContextPopupService
{
	public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextPopupService), new FrameworkPropertyMetadata(null, ContextMenuChanged));
	public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ContextPopupService), new FrameworkPropertyMetadata(true, IsEnabledChanged));
	public static readonly DependencyProperty ShouldContexMenuBeClosedProperty = DependencyProperty.RegisterAttached("ShouldContexMenuBeClosed", typeof(bool), typeof(ContextPopupService), new PropertyMetadata(false, ShouldContexMenuBeClosedChanged));
	public static readonly DependencyProperty FloatingToolbarProperty = DependencyProperty.RegisterAttached("FloatingToolbar", typeof(FrameworkElement), typeof(ContextPopupService), new FrameworkPropertyMetadata(FloatingToolbarChanged));

	public static readonly RoutedEvent ContextPopupOpeningEvent = EventManager.RegisterRoutedEvent("ContextPopupOpening", RoutingStrategy.Bubble, typeof(ContentPopupEventHandler), typeof(ContextPopupService));
	public static readonly RoutedEvent ShowFloatingToolbarEvent = EventManager.RegisterRoutedEvent("ShowFloatingToolbar", RoutingStrategy.Bubble, typeof(EventHandler<ShowFloatingToolbarEventArgs>), typeof(ContextPopupService));

	public static event EventHandler ContextPopupClosing;
	public static event EventHandler ContextPopupClosed;

	/// <summary>
	/// This eventhandler is used inside each element instead of (global)window,
	/// in order to be able to add handlers to element groups.
	/// </summary>
	private static readonly EventHandler<ShowFloatingToolbarEventArgs> ShowFloatingToolbarHandler = OnShowFloatingToolbar;

	/// <summary>
	/// The implied context popup menu.
	/// </summary>
	private static ContextMenu contextMenu;

	static ContextPopupService()
	{
		// Class handler with handledEventsToo set to true, so it still sees stylus gestures on any
		// ContextMenu after other handlers marked them handled.
		EventManager.RegisterClassHandler(typeof(ContextMenu), UIElement.PreviewStylusSystemGestureEvent, new StylusSystemGestureEventHandler(OnStylusSystemGestureThunk), true);
	}

	/// <summary>
	/// Gets a value indicating whether a wpf context popup menu is currently open.
	/// </summary>
	public static bool IsContextMenuVisible => contextMenu != null && contextMenu.IsOpen;

	/// <summary>
	/// Add an event listener to the (pulgin)element context-popup trigger.
	/// </summary>
	public static void AddContextPopupOpeningHandler(DependencyObject d, ContentPopupEventHandler handler)
	{
		if (d is UIElement element)
			element.AddHandler(ContextPopupOpeningEvent, handler);
	}

	/// <summary>
	/// Remove an event listener to the (pulgin)element context-popup trigger.
	/// </summary>
	public static void RemoveContextPopupOpeningHandler(DependencyObject d, ContentPopupEventHandler handler)
	{
		if (d is FrameworkElement element)
			element.RemoveHandler(ContextPopupOpeningEvent, handler);
	}

	/// <summary>
	/// Sets the implied conetxt popup menu.
	/// </summary>
	public static void SetContextMenu(FrameworkElement element, ContextMenu value)
	{
		element.SetValue(ContextMenuProperty, value);
	}

	/// <summary>
	/// Gets the (wpf) implied context popup menu.
	/// </summary>
	public static ContextMenu GetContextMenu(FrameworkElement element)
	{
		return (ContextMenu)element.GetValue(ContextMenuProperty);
	}

	/// <summary>
	/// Enables/disables the (wpf) context popup.
	/// </summary>
	public static void SetIsEnabled(FrameworkElement element, bool value)
	{
		element.SetValue(IsEnabledProperty, value);
	}

	/// <summary>
	/// Gets a value indicating whether the (wpf) context popup has enabled/disabled.
	/// </summary>
	public static bool GetIsEnabled(FrameworkElement element)
	{
		return (bool)element.GetValue(IsEnabledProperty);
	}

	/// <summary>
	/// Gets the ShouldContexMenuBeClosed property for a DependencyObject
	/// </summary>
	public static bool GetShouldContexMenuBeClosed(DependencyObject obj)
	{
		return (bool)obj.GetValue(ShouldContexMenuBeClosedProperty);
	}

	/// <summary>
	/// Sets the ShouldContexMenuBeClosed property for a DependencyObject
	/// </summary>
	public static void SetShouldContexMenuBeClosed(DependencyObject obj, bool value)
	{
		obj.SetValue(ShouldContexMenuBeClosedProperty, value);
	}

	public static void SetFloatingToolbar(FrameworkElement element, FrameworkElement value)
	{
		element.SetValue(FloatingToolbarProperty, value);
	}

	public static FrameworkElement GetFloatingToolbar(FrameworkElement element)
	{
		return element.GetValue(FloatingToolbarProperty) as FrameworkElement;
	}

	/// <summary>
	/// Hides the current (wpf) context popup menu.
	/// </summary>
	public static void HidePopup()
	{
		if (contextMenu != null && contextMenu.IsOpen)
		{
			// Raised while the menu is still open. ContextPopupClosed follows from the menu's
			// Closed event.
			ContextPopupClosing?.Invoke(contextMenu, new EventArgs());
			contextMenu.IsOpen = false;
		}
	}

	/// <summary>
	/// Shows the context popup menu at the mouse cursor location for the given element and event arguments.
	/// </summary>
	public static bool ShowPopup(FrameworkElement element, ContextPopupEventArgs args)
	{
		// Only one menu is tracked at a time, so any menu opened for another element is closed
		// first.
		HidePopup();
		contextMenu = GetContextMenu(element);
		if (contextMenu == null)
		{
			// False leaves the triggering input unhandled when the element has no menu.
			return false;
		}

		// Closes the menu if its target leaves the tree. OnContextMenuClosed detaches this.
		element.Unloaded += OnPlacementTargetUnloaded;
		// The menu instance is shared, so offsets left by an earlier keyboard opening are reset to
		// zero.
		contextMenu.Placement = PlacementMode.MousePoint;
		contextMenu.HorizontalOffset = 0;
		contextMenu.VerticalOffset = 0;
		contextMenu.PlacementTarget = element;
		contextMenu.Closed += OnContextMenuClosed;
		// Opened before the two-part measurement, because PointToScreen and ActualHeight need the
		// menu shown and laid out.
		contextMenu.IsOpen = true;
		if (args.OpenByKeyboard)
		{
			// Keyboard openings are placed relative to the element's top-left, offset by
			// PopupPosition.
			contextMenu.Placement = PlacementMode.Relative;
			contextMenu.HorizontalOffset = args.PopupPosition.X;
			contextMenu.VerticalOffset = args.PopupPosition.Y;
		}

		// If the context menu to be opened is a TwoPartContextMenu, and it has an additional part,
		// we need to update the properties. The reason is that the existing additional part was added to
		// the previous context menu's visual tree, and we can't have a child that is already part of other
		// visual tree.
		if (contextMenu is TwoPartContextMenu { AdditionalPart: not null } twoPartMenu)
		{
			// Starts from the unswapped state, so the previous opening does not affect the
			// measurement below.
			twoPartMenu.ShouldSwapParts = false;
			var screenMenu = contextMenu.PointToScreen(new Point(0, 0));
			var screenElement = element.PointToScreen(args.PopupPosition);
			// The menu template must contain a Grid named PART_AdditionalPart, otherwise
			// ElementAt(0) throws.
			var grid = twoPartMenu.ChildrenOfType<Grid>().Where(e => e.Name == "PART_AdditionalPart").ElementAt(0);
			var size = grid.ActualHeight;
			var margin = grid.Margin.Bottom;
			// Swap when the menu's top plus the additional part and its bottom margin stays above
			// the pointer. For example, top 300, part 40 and margin 4 give 344, which is below
			// 500, so the parts swap.
			twoPartMenu.ShouldSwapParts = screenMenu.Y + size + margin < screenElement.Y;
			if (twoPartMenu.ShouldSwapParts)
			{
				if (args.OpenByKeyboard)
				{
					// Moves the menu up by its height minus the additional part's height.
					var offset = twoPartMenu.ActualHeight - size;
					contextMenu.VerticalOffset -= offset;
				}
				else
				{
					contextMenu.VerticalOffset += size;
				}
			}
			else
			{
				// With part 40 and margin 4 the menu moves up 44, so the additional part sits
				// above the pointer.
				var offset = -(size + margin);
				contextMenu.VerticalOffset += offset;
			}
		}

		return true;
	}

	private static void OnPlacementTargetUnloaded(object sender, RoutedEventArgs e)
	{
		HidePopup();
	}

	private static void OnStylusSystemGestureThunk(object sender, StylusSystemGestureEventArgs e)
	{
		//Probably not the best way to dismiss the context menu. Execution is coming from here only when a tablet button press is encountered 
		if (e.OriginalSource is ContextMenu || e.OriginalSource.GetType().ToString().Contains("PopupRoot"))
		{
			var menu = sender as ContextMenu;
			if (menu != null)
			{
				menu.IsOpen = false;
				return;
			}
		}

		e.Handled = true;   // This was necessary as pressing the button again causes MultiMedia controls to interpret this as menu button and cause 'freeze'.
	}

	private static void ContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
	{
		if (args.NewValue != args.OldValue)
		{
			var element = d as FrameworkElement;
			if (element != null && GetIsEnabled(element))
			{
				// Removing the handlers before adding them keeps one subscription per element
				// across repeated menu changes. This only runs while IsEnabled is true.
				element.MouseRightButtonUp -= OnMouseButtonUp;
				element.KeyUp -= Element_KeyUp;
				element.PreviewKeyDown -= Element_PreviewKeyDown;
				element.StylusSystemGesture -= OnStylusSystemGesture;

				element.MouseRightButtonUp += OnMouseButtonUp;
				element.KeyUp += Element_KeyUp;
				element.PreviewKeyDown += Element_PreviewKeyDown;
				element.StylusSystemGesture += OnStylusSystemGesture;
			}
		}
	}

	private static void OnStylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
	{
		if (e.SystemGesture == SystemGesture.RightTap || e.SystemGesture == SystemGesture.TwoFingerTap)
		{
			if (contextMenu != null && contextMenu.IsOpen)
			{
				// A right tap while a menu is open is consumed and does not reopen it.
				e.Handled = true;
				return;
			}

			var element = sender as FrameworkElement;
			var position = e.GetPosition(element);
			var args = new ContextPopupEventArgs(position.X, position.Y);
			// Handlers of ContextPopupOpening can cancel by setting Handled, or change
			// PopupPosition before the menu is shown.
			element.RaiseEvent(args);
			if (!args.Handled)
				e.Handled = ShowPopup(element, args);
		}
	}

	private static void IsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
	{
		if (args.NewValue != args.OldValue)
		{
			var element = d as FrameworkElement;
			// Only runs while no menu is attached. The stylus handler is attached only by
			// ContextMenuChanged.
			if (element != null && GetContextMenu(element) == null)
			{
				element.MouseRightButtonUp -= OnMouseButtonUp;
				element.KeyUp -= Element_KeyUp;
				element.PreviewKeyDown -= Element_PreviewKeyDown;
				element.MouseRightButtonUp += OnMouseButtonUp;
				element.KeyUp += Element_KeyUp;
				element.PreviewKeyDown += Element_PreviewKeyDown;
				element.StylusSystemGesture -= OnStylusSystemGesture;
			}
		}
	}

	private static void Element_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (!e.Handled && contextMenu != null && contextMenu.IsOpen)
		{
			// While a menu is open, any key press closes it and is kept from the element.
			HidePopup();
			e.Handled = true;
		}
	}

	private static void Element_KeyUp(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Apps && !e.Handled)
		{
			// The menu key toggles, so an open menu is closed instead of being reopened.
			if (contextMenu != null && contextMenu.IsOpen)
			{
				HidePopup();
				e.Handled = true;
				return;
			}

			// Key events bubble from the focused child, so the sender, which holds the menu, is used
			// as the target rather than the source.
			var element = sender as FrameworkElement;
			if (!GetIsEnabled(element))
			{
				e.Handled = true;
				return;
			}

			var args = new ContextPopupEventArgs();
			element.RaiseEvent(args);
			if (!args.Handled)
				e.Handled = ShowPopup(element, args);
		}
	}

	private static void OnMouseButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (e.ChangedButton == MouseButton.Right && !e.Handled)
		{
			if (contextMenu != null && contextMenu.IsOpen)
			{
				// A right-click while a menu is open is consumed, without moving or reopening the
				// menu.
				e.Handled = true;
				return;
			}

			var element = sender as FrameworkElement;
			if (!GetIsEnabled(element))
			{
				e.Handled = true;
				return;
			}

			var position = e.GetPosition(element);
			var args = new ContextPopupEventArgs(position.X, position.Y);
			element.RaiseEvent(args);
			if (!args.Handled)
				e.Handled = ShowPopup(element, args);
		}
	}

	/// <summary>
	/// An event handler that resets the current context popup menu when it has been closed.
	/// </summary>
	private static void OnContextMenuClosed(object sender, EventArgs e)
	{
		var sender_menu = sender as ContextMenu;
		if (sender_menu != null)
		{
			if (!sender_menu.IsOpen)
			{
				// Detached on every close, because ShowPopup subscribes again on each opening.
				sender_menu.Closed -= OnContextMenuClosed;
				sender_menu = null;
			}
		}

		if (contextMenu == sender && contextMenu != null)
		{
			if (!contextMenu.IsOpen)
			{
				var element = contextMenu.PlacementTarget as FrameworkElement;
				if (element != null)
				{
					element.Unloaded -= OnPlacementTargetUnloaded;
				}

				contextMenu = null;
			}
		}

		// Raised for every Closed event, always with a null sender.
		ContextPopupClosed?.Invoke(null, EventArgs.Empty);
	}

	private static void ShouldContexMenuBeClosedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is Button button)
		{
			// A true value hooks the button's left-button release to close the menu; false
			// unhooks it.
			button.PreviewMouseLeftButtonUp -= OnCloseButtonMouseUp;
			if ((bool)e.NewValue)
				button.PreviewMouseLeftButtonUp += OnCloseButtonMouseUp;
		}
	}

	private static void OnCloseButtonMouseUp(object sender, MouseButtonEventArgs e)
	{
		HidePopup();
	}

	private static void FloatingToolbarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var element = d as UIElement;
		if (element != null && e.NewValue != e.OldValue)
		{
			// Removing the handler before adding it keeps one handler per element.
			element.RemoveHandler(ShowFloatingToolbarEvent, ShowFloatingToolbarHandler);
			element.AddHandler(ShowFloatingToolbarEvent, ShowFloatingToolbarHandler);
		}
	}

	private static void OnShowFloatingToolbar(object sender, ShowFloatingToolbarEventArgs e)
	{
		if (sender is FrameworkElement element)
		{
			var floatingToolbar = GetFloatingToolbar(element);
			if (floatingToolbar != null)
			{
				FloatingPopupService.ShowFloatingToolbar(floatingToolbar, element, 200);
			}
		}
	}
}
