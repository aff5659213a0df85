/*
 * Shows a toolbar inside a context menu popup at its parent, either at once or after a delay that
 * a mouse press on the parent cancels. Once open, the popup fades as the pointer moves away and
 * closes past a set distance, on a wheel turn, or on a left click inside a marked element. Its
 * Closed handler detaches those handlers and clears the open flag. The shared cancellation source
 * means each delayed call cancels any delay still pending.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace MiraLor;

public static class FloatingPopupService
{
    /// <summary>
    /// When true on an element inside the toolbar, releasing the left button on it or on any of its
    /// descendants closes the popup.
    /// </summary>
    public static readonly DependencyProperty CloseFloatingToolbarProperty =
        DependencyProperty.RegisterAttached("CloseFloatingToolbar", typeof(bool), typeof(FloatingPopupService));

    public static bool GetCloseFloatingToolbar(DependencyObject obj)
    {
        return (bool)obj.GetValue(CloseFloatingToolbarProperty);
    }

    public static void SetCloseFloatingToolbar(DependencyObject obj, bool value)
    {
        obj.SetValue(CloseFloatingToolbarProperty, value);
    }

    public static bool IsFloatingToolbarOpen { get; private set; } = false;
        
    private const int MINFADEOUT = 50;
    private const int MAXFADEOUT = 220;

    private static CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

    public static async Task ShowFloatingToolbar(FrameworkElement toolbar, FrameworkElement parent, int delay)
    {
        // Cancelling before disposing ends any earlier call's pending delay, so only the newest
        // request can still show a toolbar.
        cancellationTokenSource.Cancel();
        cancellationTokenSource.Dispose();
        cancellationTokenSource = new CancellationTokenSource();
        var token = cancellationTokenSource.Token;
            
        // Reads the field rather than a captured source, so a press cancels whichever delay is
        // current.
        MouseButtonEventHandler mouseDownHandler = (o, e) =>
        {
            cancellationTokenSource.Cancel();
        };
                
        parent.PreviewMouseRightButtonDown += mouseDownHandler;
        parent.PreviewMouseLeftButtonDown += mouseDownHandler;
            
        try
        {
            // A cancelled delay throws TaskCanceledException, which is caught below; the finally
            // block detaches the handlers in every outcome.
            await Task.Delay(delay, token);
            if (!token.IsCancellationRequested)
            {
                ShowFloatingToolbar(toolbar, parent);
                cancellationTokenSource.Cancel();
            }
        }
        catch (TaskCanceledException)
        {
            //ignored
        }
        finally
        {
            parent.PreviewMouseRightButtonDown -= mouseDownHandler;
            parent.PreviewMouseLeftButtonDown -= mouseDownHandler;
        }
    }

    public static void ShowFloatingToolbar(FrameworkElement toolbar, FrameworkElement parent)
    {
        TwoPartContextMenu menu = new TwoPartContextMenu()
        {
            DefaultMenuPartVisibility = Visibility.Collapsed,
            AdditionalPart = toolbar,
            PlacementTarget = parent,
            Placement = PlacementMode.AbsolutePoint,
            Focusable = false
        };
        menu.MouseMove += ContextMenuOnMouseMove;
        menu.MouseWheel += ContextMenuOnMouseWheel;
        menu.PreviewMouseLeftButtonUp += ContextMenuOnPreviewMouseLeftButtonUp;
        menu.Closed += ContextMenuOnClosed;
        // Requerying makes commands in the toolbar re-evaluate whether they can run once it is
        // visible.
        menu.Opened += (_, _) => CommandManager.InvalidateRequerySuggested();
        IsFloatingToolbarOpen = true;
        menu.IsOpen = true;
    }

    private static void ContextMenuOnClosed(object sender, RoutedEventArgs e)
    {
        if (sender is ContextMenu menu)
        {
            menu.MouseMove -= ContextMenuOnMouseMove;
            menu.MouseWheel -= ContextMenuOnMouseWheel;
            menu.PreviewMouseLeftButtonUp -= ContextMenuOnPreviewMouseLeftButtonUp;
            menu.Closed -= ContextMenuOnClosed;
            IsFloatingToolbarOpen = false;
        }
    }

    private static void ContextMenuOnMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Wheel turns while a child holds mouse capture leave the menu open; any other wheel turn
        // closes it.
        if (sender is ContextMenu menu && ADescendantHoldsTheMouse(menu))
        {
            return;
        }
            
        CloseContextMenu(sender);
    }

    private static void ContextMenuOnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Walks up the visual tree from the clicked element; the first element with the attached
        // property set to true closes the menu.
        for (DependencyObject d = e.OriginalSource as DependencyObject; d != null; d = VisualTreeHelper.GetParent(d))
        {
            if (GetCloseFloatingToolbar(d))
            {
                CloseContextMenu(sender);
                return;
            }
        }
    }
        
    private static void ContextMenuOnMouseMove(object sender, MouseEventArgs e)
    {
        if (sender is ContextMenu menu)
        {
            if (ADescendantHoldsTheMouse(menu))
            {
                menu.Opacity = 1;
                return;
            }
                
            double distance = GetMouseDistance(menu);
            if (distance > MAXFADEOUT)
            {
                menu.IsOpen = false;
            }
            else
            {
                // Distance is clamped to 50..170, so opacity runs from 1 at 50 or closer down to
                // 50/170, about 0.29, from 170 to 220. At 135 it is (220-135)/170 = 0.5.
                menu.Opacity = (MAXFADEOUT - double.Clamp(distance, MINFADEOUT, MAXFADEOUT - MINFADEOUT)) / (MAXFADEOUT - MINFADEOUT);
            }
        }
    }

    private static bool ADescendantHoldsTheMouse(ContextMenu menu)
    {
        // True only when a visual inside the menu, other than the menu itself, has captured the
        // mouse, such as during a drag.
        return Mouse.Captured is Visual v && v != menu && menu.IsAncestorOf(v);
    }

    private static double GetMouseDistance(ContextMenu ctx)
    {
        // Gives the gap from the pointer to the menu's bounds, zero inside them. At (-30, 40) on a
        // 100×20 menu, dx is 30 and dy is 20, so the result is about 36.1.
        var point = Mouse.GetPosition(ctx);
        var dx = Math.Max(
            Math.Max(-point.X, 0),
            point.X - ctx.ActualWidth);
        var dy = Math.Max(
            Math.Max(-point.Y, 0),
            point.Y - ctx.ActualHeight);
        return double.Hypot(dx, dy);
    }

    private static void CloseContextMenu(object sender)
    {
        if (sender is ContextMenu contextMenu)
        {
            contextMenu.IsOpen = false;
        }
    }
}
