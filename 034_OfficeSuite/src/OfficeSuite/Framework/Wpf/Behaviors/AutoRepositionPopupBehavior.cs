/*
 * Keeps a Popup placed next to its target while the owning window moves. On Loaded, it climbs from
 * the placement target to the top-level Window and hooks that window's message loop. Each
 * WM_MOVING message, and each LayoutUpdated of the popup, calls Update, which sets Placement to
 * another value and back to force a new position. Detaching removes the hook.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Microsoft.Xaml.Behaviors;
using Point = System.Drawing.Point;

namespace OfficeSuite.Framework.Wpf.Behaviors;

public class AutoRepositionPopupBehavior : Behavior<Popup>
{
    private const int WM_MOVING = 0x0216;

    private HwndSource? _source;

    private DependencyObject GetTopmostParent(DependencyObject element)
    {
        var target = element;
        var topmostParent = element;
        while (target is not null)
        {
            topmostParent = target;
            // Visual parents are used where possible and logical parents otherwise, so the walk
            // can pass through elements outside the visual tree. The last non-null node is
            // returned, or null when element is null.
            target = target is Visual or Visual3D ? VisualTreeHelper.GetParent(target) : LogicalTreeHelper.GetParent(target);
        }
        return topmostParent;
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.LayoutUpdated += (_, _) => Update();

        AssociatedObject.Loaded += (_, _) =>
        {
            // The hook from an earlier Loaded is removed first, so a popup loaded several times
            // keeps a single hook. A null placement target finds no window and adds none.
            if (AssociatedObject is not null && GetTopmostParent(AssociatedObject.PlacementTarget) is Window parent)
            {
                var parentWindowInteropHelper = new WindowInteropHelper(parent);
                _source?.RemoveHook(HwndMessageHook);
                _source = HwndSource.FromHwnd(parentWindowInteropHelper.Handle);
                _source?.AddHook(HwndMessageHook);
            }
        };
    }

    protected override void OnDetaching()
    {
        _source?.RemoveHook(HwndMessageHook);
        _source = null;
        base.OnDetaching();
    }

    private IntPtr HwndMessageHook(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool bHandled)
    {
        if (msg == WM_MOVING)
        {
            Update();
        }

        // bHandled stays false and zero is returned, so the window still processes the move as
        // usual.
        return IntPtr.Zero;
    }

    public void Update()
    {
        if (AssociatedObject is null)
        {
            return;
        }
        var current = AssociatedObject.Placement;
        AssociatedObject.Placement = PlacementMode.Relative;
        AssociatedObject.Placement = current;
    }
}
